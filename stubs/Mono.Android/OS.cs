// Stand-in for Android.OS on the headless phone: bundles, the UI thread's looper and queue, handlers, the process.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using Android.Headless;

namespace Android.OS
{
    public interface IBinder
    {
    }

    sealed class WindowToken : IBinder
    {
    }

    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public ICollection<string> KeySet() => _values.Keys;
        public bool ContainsKey(string key) => _values.ContainsKey(key);
        public object Get(string key) => _values.TryGetValue(key, out var v) ? v : null;
        public string GetString(string key) => Get(key) as string;
        internal void Put(string key, object value) => _values[key] = value;
    }

    /// <summary>The UI thread: one queue of (possibly delayed) work run in order on one thread.</summary>
    public sealed class Looper
    {
        sealed class Item { public long Due, Seq; public Action Action; }

        readonly object _gate = new object();
        readonly List<Item> _items = new List<Item>();
        readonly Thread _thread;
        long _seq;
        bool _quit;
        internal readonly UiSynchronizationContext Context;
        internal volatile bool Running;
        internal long LastRun = System.Environment.TickCount64;

        internal Looper()
        {
            Context = new UiSynchronizationContext(this);
            _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public static Looper MainLooper => Device.Looper;

        public static Looper MyLooper() => MainLooper != null && MainLooper.IsCurrent ? MainLooper : null;

        internal bool IsCurrent => Thread.CurrentThread == _thread;

        internal void Enqueue(Action action, long delayMillis = 0)
        {
            lock (_gate)
            {
                if (_quit) return;
                _items.Add(new Item { Due = System.Environment.TickCount64 + Math.Max(0, delayMillis), Seq = _seq++, Action = action });
                Monitor.PulseAll(_gate);
            }
        }

        /// <summary>True when work is due within the given number of milliseconds (or running now).</summary>
        internal bool HasWorkWithin(long millis)
        {
            lock (_gate)
            {
                if (Running) return true;
                var limit = System.Environment.TickCount64 + millis;
                foreach (var item in _items)
                    if (item.Due <= limit) return true;
                return false;
            }
        }

        internal void Invoke(Action action)
        {
            if (IsCurrent) { action(); return; }
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Enqueue(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            error?.Throw();
        }

        internal void Quit()
        {
            lock (_gate) { _quit = true; _items.Clear(); Monitor.PulseAll(_gate); }
            if (!IsCurrent) _thread.Join(2000);
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(Context);
            while (true)
            {
                Item next = null;
                lock (_gate)
                {
                    while (next == null)
                    {
                        if (_quit) return;
                        Item first = null;
                        foreach (var item in _items)
                            if (first == null || item.Due < first.Due || item.Due == first.Due && item.Seq < first.Seq) first = item;
                        var wait = first == null ? Timeout.Infinite : first.Due - System.Environment.TickCount64;
                        if (first != null && wait <= 0) { _items.Remove(first); next = first; Running = true; }
                        else Monitor.Wait(_gate, (int)Math.Min(wait, int.MaxValue));
                    }
                }
                try { next.Action(); }
                catch (Exception e) { Device.Crash(e); }
                finally { LastRun = System.Environment.TickCount64; Running = false; }
            }
        }
    }

    sealed class UiSynchronizationContext : SynchronizationContext
    {
        readonly Looper _looper;

        public UiSynchronizationContext(Looper looper) { _looper = looper; }

        public override void Post(SendOrPostCallback d, object state) => _looper.Enqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => _looper.Invoke(() => d(state));

        public override SynchronizationContext CreateCopy() => this;
    }

    public class Handler : Java.Lang.Object
    {
        readonly Looper _looper;

        /// <summary>
        /// Off the UI thread this falls back to the main looper, whereas Android's no-argument
        /// Handler throws when the current thread has no looper.
        /// </summary>
        public Handler() : this(Looper.MyLooper() ?? Looper.MainLooper) { }

        public Handler(Looper looper) { _looper = looper; }

        public bool Post(Action action) => PostDelayed(action, 0);

        /// <summary>
        /// Always returns true in this stub, even after Quit drops the work, whereas Android's
        /// Handler returns false when the looper is exiting.
        /// </summary>
        public bool PostDelayed(Action action, long delayMillis)
        {
            _looper.Enqueue(action, delayMillis);
            return true;
        }
    }

    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;

        public static void KillProcess(int pid)
        {
            if (pid == MyPid()) Device.Kill();
        }
    }
}
