// Stand-in harness for the headless phone: boots the app, runs the activity stack, services, dialogs and the UI queue,
// and keeps the event log (toasts, notifications, outward intents, crashes) that the phone's screen drains.
using System;
using System.Collections.Generic;
using System.Diagnostics.Metrics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Headless
{
    /// <summary>Something the user would notice outside the screen's views: "toast", "notification", "intent" (to another app),
    /// "crash" (an exception that reached the UI queue) or "closed" (the app killed its process).</summary>
    public sealed class DeviceEvent
    {
        internal DeviceEvent(string kind, string text, object source) { Kind = kind; Text = text; Source = source; }

        public string Kind { get; }
        public string Text { get; }

        /// <summary>The Toast, Notification, Intent or Exception behind the event.</summary>
        public object Source { get; }

        public override string ToString() => Kind + ": " + Text;
    }

    public static class Device
    {
        const string SpinnerItem = "<TextView xmlns:android=\"" + Inflation.AndroidNs + "\" android:id=\"@android:id/text1\" " +
            "android:layout_width=\"match_parent\" android:layout_height=\"wrap_content\"/>";

        static readonly object Gate = new object();
        static readonly List<Activity> Stack = new List<Activity>();
        static readonly List<Dialog> ShownDialogs = new List<Dialog>();
        static readonly List<DeviceEvent> Events = new List<DeviceEvent>();
        static readonly Dictionary<Type, Service> Services = new Dictionary<Type, Service>();
        static readonly Dictionary<int, XElement> Layouts = new Dictionary<int, XElement>();
        static readonly Dictionary<string, Dictionary<string, int>> Ids = new Dictionary<string, Dictionary<string, int>>();
        static readonly Dictionary<string, Dictionary<int, string>> Names = new Dictionary<string, Dictionary<int, string>>();
        static string _resourceFolder;
        static int _nextId = 0x7f900000, _startId;
        static bool _layoutScheduled;

        internal static Looper Looper;
        internal static Application App;
        internal static Resources Resources;
        internal static PackageManager PackageManager;
        internal static readonly NotificationManager NotificationManager = new NotificationManager();
        internal static readonly InputMethodManager InputMethodManager = new InputMethodManager();
        internal static string CacheFolder;

        /// <summary>What Settings.Secure's android_id answers (the device id the app signs in with).</summary>
        public static string AndroidId { get; set; } = "0123456789ABCDEF";

        /// <summary>How long the UI queue, the thread pool and the loading dialogs must stay quiet to count as idle.</summary>
        public static TimeSpan QuietSpell { get; set; } = TimeSpan.FromMilliseconds(200);

        public static Assembly AppAssembly { get; private set; }

        /// <summary>True once the app killed its process (Process.KillProcess); nothing runs after that.</summary>
        public static bool Killed { get; private set; }

        /// <summary>
        /// Starts the phone: storage in <paramref name="storageFolder"/> (HOME, so the documents folder is its Documents;
        /// the app's cache folder is its cache), resources from <paramref name="resourceFolder"/> (layout/, values/, and the
        /// manifest at ../Properties/AndroidManifest.xml), the app's Resource class from <paramref name="app"/>, then the
        /// activity marked [Activity(MainLauncher = true)] is started on the UI thread. Call RunUntilIdle next.
        /// </summary>
        public static void Boot(Assembly app, string resourceFolder, string storageFolder)
        {
            Shutdown();
            AppAssembly = app;
            _resourceFolder = resourceFolder;
            Directory.CreateDirectory(Path.Combine(storageFolder, "Documents"));
            System.Environment.SetEnvironmentVariable("HOME", Path.GetFullPath(storageFolder));
            CacheFolder = Directory.CreateDirectory(Path.Combine(storageFolder, "cache")).FullName;
            LoadResources(app);
            var launcher = app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("No activity with MainLauncher = true in " + app.GetName().Name);
            Looper = new Looper();
            App = new Application();
            StartActivity(new Intent(App, launcher) { Action = Intent.ActionMain });
        }

        /// <summary>Stops the UI thread and forgets every activity, dialog, service and event (no lifecycle calls).</summary>
        public static void Shutdown()
        {
            Looper?.Quit();
            Looper = null;
            Killed = false;
            lock (Gate)
            {
                Stack.Clear(); ShownDialogs.Clear(); Events.Clear(); Services.Clear(); Layouts.Clear(); Ids.Clear(); Names.Clear();
                _layoutScheduled = false;
            }
        }

        /// <summary>The activity on top of the stack (null when none is left).</summary>
        public static Activity Top
        {
            get { lock (Gate) return Stack.LastOrDefault(a => !a.IsFinishing); }
        }

        /// <summary>The back stack, bottom first.</summary>
        public static IReadOnlyList<Activity> Activities
        {
            get { lock (Gate) return Stack.Where(a => !a.IsFinishing).ToList(); }
        }

        /// <summary>The dialogs showing over the top activity, oldest first.</summary>
        public static IReadOnlyList<Dialog> Dialogs
        {
            get
            {
                var top = Top;
                lock (Gate) return ShownDialogs.Where(d => d.IsShowing && (d.Owner == null || (d.Owner.Parent ?? d.Owner) == top)).ToList();
            }
        }

        /// <summary>The open dialog: the last one shown over the top activity (null if none).</summary>
        public static Dialog Dialog => Dialogs.LastOrDefault();

        /// <summary>The title the top bar shows for the activity.</summary>
        public static string Title(Activity activity) => activity.DisplayTitle;

        /// <summary>Queues work on the UI thread; an exception from it becomes a "crash" event.</summary>
        public static void Post(Action action) => Looper?.Enqueue(action);

        /// <summary>Runs work on the UI thread and waits for it (exceptions are rethrown to the caller).</summary>
        public static void OnUi(Action action)
        {
            var looper = Looper;
            if (looper == null || Killed) action();
            else looper.Invoke(action);
        }

        public static T OnUi<T>(Func<T> func)
        {
            T result = default;
            OnUi(() => { result = func(); });
            return result;
        }

        static long _requests;

        // Counts the app's HTTP requests in flight: the network is busy while one is.
        static readonly MeterListener Network = Listen();

        static MeterListener Listen()
        {
            var listener = new MeterListener
            {
                InstrumentPublished = (instrument, l) =>
                {
                    if (instrument.Meter.Name == "System.Net.Http" && instrument.Name == "http.client.active_requests") l.EnableMeasurementEvents(instrument);
                }
            };
            listener.SetMeasurementEventCallback<long>((instrument, value, tags, state) => Interlocked.Add(ref _requests, value));
            listener.Start();
            return listener;
        }

        /// <summary>
        /// Waits until the phone is idle: no UI work due, no loading (progress) dialog on top, no HTTP request in flight and
        /// nothing queued on the UI thread or the thread pool for QuietSpell. False when <paramref name="timeout"/> passed first.
        /// </summary>
        public static bool RunUntilIdle(TimeSpan timeout)
        {
            var looper = Looper;
            if (looper == null || Killed) return true;
            if (looper.IsCurrent) throw new InvalidOperationException("RunUntilIdle is called from outside the UI thread.");
            var quiet = (long)QuietSpell.TotalMilliseconds;
            var start = System.Environment.TickCount64;
            long lastBusy = start;
            while (true)
            {
                var now = System.Environment.TickCount64;
                bool loading;
                // A loading dialog under a dialog that asks the user something waits for the user, not for work.
                lock (Gate) loading = ShownDialogs.LastOrDefault(d => d.IsShowing) is ProgressDialog;
                if (Interlocked.Read(ref _requests) > 0 || ThreadPool.PendingWorkItemCount > 0 || looper.HasWorkWithin(quiet) || loading) lastBusy = now;
                lastBusy = Math.Max(lastBusy, looper.LastRun);
                if (now - lastBusy >= quiet || Killed) return true;
                if (now - start >= timeout.TotalMilliseconds) return false;
                Thread.Sleep(10);
            }
        }

        /// <summary>The Back key: cancels the open dialog, else goes to the top activity (or its current tab's activity).</summary>
        public static void Back() => Post(() =>
        {
            if (Dialog is Dialog dialog) { dialog.Cancel(); return; }
            var top = Top;
            ((top as TabActivity)?.TabHost?.CurrentChild ?? top)?.OnBackPressed();
        });

        /// <summary>Toasts, notifications, outward intents and crashes since the last call.</summary>
        public static IReadOnlyList<DeviceEvent> DrainEvents()
        {
            lock (Gate)
            {
                var events = Events.ToList();
                Events.Clear();
                return events;
            }
        }

        /// <summary>The view and its shown descendants, depth first, with their depth (Gone and Invisible subtrees left out).</summary>
        public static IEnumerable<(View View, int Depth)> Walk(View root, int depth = 0)
        {
            if (root == null || root.Visibility != ViewStates.Visible) yield break;
            yield return (root, depth);
            if (root is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++)
                    foreach (var item in Walk(group.GetChildAt(i), depth + 1)) yield return item;
        }

        /// <summary>The name the app's Resource class (kind "Layout", "Id", "Drawable", "String" or "Color") gives an id;
        /// framework ids come back as "android:name". Null when unknown.</summary>
        public static string ResourceName(string kind, int id)
        {
            lock (Gate) return Names.TryGetValue(kind, out var names) && names.TryGetValue(id, out var name) ? name : null;
        }

        internal static int ResourceId(string kind, string name)
        {
            lock (Gate) return name != null && Ids.TryGetValue(kind, out var ids) && ids.TryGetValue(name, out var id) ? id : 0;
        }

        internal static int IdFor(string name)
        {
            var id = ResourceId("Id", name);
            return id != 0 ? id : Register("Id", name, _nextId++);
        }

        internal static int FrameworkId(string name)
        {
            var field = typeof(Android.Resource.Id).GetFields().FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
            return Register("Id", "android:" + name, field != null ? (int)field.GetValue(null) : _nextId++);
        }

        static int Register(string kind, string name, int id)
        {
            lock (Gate)
            {
                if (!Ids.TryGetValue(kind, out var ids)) { Ids[kind] = ids = new Dictionary<string, int>(); Names[kind] = new Dictionary<int, string>(); }
                ids[name] = id;
                Names[kind][id] = name;
                return id;
            }
        }

        static void LoadResources(Assembly app)
        {
            var resource = app.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null)
                ?? throw new InvalidOperationException("No Resource class in " + app.GetName().Name);
            foreach (var kind in resource.GetNestedTypes())
                foreach (var field in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                    Register(kind.Name, field.Name, (int)field.GetValue(null));
            Resources = new Resources();
            var values = Path.Combine(_resourceFolder, "values");
            foreach (var file in Directory.Exists(values) ? Directory.GetFiles(values, "*.xml") : new string[0])
                foreach (var element in XDocument.Load(file).Root.Elements())
                {
                    var name = (string)element.Attribute("name");
                    if (element.Name == "string") Resources.Strings[name] = Inflation.ResolveText(element.Value.Trim('"'));
                    else if (element.Name == "color") Resources.Colors[name] = Graphics.Color.ParseColor(element.Value.Trim());
                }
            var manifest = XDocument.Load(Path.Combine(_resourceFolder, "..", "Properties", "AndroidManifest.xml")).Root;
            PackageManager = new PackageManager
            {
                PackageName = (string)manifest.Attribute("package"),
                VersionName = (string)manifest.Attribute(XName.Get("versionName", Inflation.AndroidNs))
            };
        }

        internal static XElement Layout(int id)
        {
            lock (Gate)
                if (Layouts.TryGetValue(id, out var known)) return known;
            XElement layout;
            if (id == Android.Resource.Layout.SimpleSpinnerItem) layout = XElement.Parse(SpinnerItem);
            else
            {
                var name = ResourceName("Layout", id) ?? throw new InvalidOperationException($"Resources.NotFoundException: layout 0x{id:x}");
                var folder = Path.Combine(_resourceFolder, "layout");
                var file = Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name)
                    ?? Directory.GetFiles(folder).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
                    ?? throw new InvalidOperationException("No layout file for " + name);
                layout = XDocument.Load(file).Root;
            }
            lock (Gate) Layouts[id] = layout;
            return layout;
        }

        internal static void Record(string kind, string text, object source)
        {
            lock (Gate) Events.Add(new DeviceEvent(kind, text, source));
        }

        internal static void Crash(Exception e)
        {
            while ((e is TargetInvocationException || e is AggregateException) && e.InnerException != null) e = e.InnerException;
            Record("crash", e.GetType().Name + ": " + e.Message, e);
        }

        internal static void Kill()
        {
            Killed = true;
            lock (Gate) { Stack.Clear(); ShownDialogs.Clear(); Services.Clear(); }
            Record("closed", "the app closed", null);
            Looper?.Quit();
        }

        internal static void StartActivity(Intent intent)
        {
            if (intent.ComponentType != null) { Post(() => Launch(intent)); return; }
            var target = intent.Action == Intent.ActionChooser ? (Intent)intent.Extras.Get(Intent.ExtraIntent) : intent;
            Record("intent", target.ToString(), target);
        }

        static T Create<T>(Type type)
        {
            try { return (T)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>Creates the activity the intent names, runs OnCreate then OnResume; the previous top is paused, and
        /// dropped when it is NoHistory; ClearTask|NewTask drops every older activity.</summary>
        static void Launch(Intent intent)
        {
            var activity = Create<Activity>(intent.ComponentType);
            activity.Intent = intent;
            var clear = intent.Flags.HasFlag(ActivityFlags.ClearTask) && intent.Flags.HasFlag(ActivityFlags.NewTask);
            Activity previous;
            List<Activity> older;
            lock (Gate)
            {
                previous = Stack.LastOrDefault(a => !a.IsFinishing);
                older = Stack.ToList();
                Stack.Add(activity);
            }
            if (previous != null) Pause(previous);
            activity.PerformCreate();
            if (activity.IsFinishing) return;
            Resume(activity);
            if (clear) older.AsEnumerable().Reverse().ToList().ForEach(Remove);
            else if (previous?.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true) Remove(previous);
        }

        static void Remove(Activity activity)
        {
            lock (Gate) Stack.Remove(activity);
            Destroy(activity);
        }

        internal static void Finish(Activity activity) => Post(() =>
        {
            if (activity.IsDestroyed) return;
            Remove(activity);
            Post(() =>
            {
                if (Top is Activity top && !top.IsResumed) Resume(top);
            });
        });

        internal static Activity StartEmbedded(Activity host, Intent intent)
        {
            var activity = Create<Activity>(intent.ComponentType);
            activity.Intent = intent;
            activity.Parent = host;
            activity.PerformCreate();
            return activity;
        }

        internal static void Resume(Activity activity)
        {
            if (activity.IsResumed || activity.IsDestroyed) return;
            activity.PerformResume();
            if (!activity.MenuCreated && activity.Parent == null) Post(activity.CreateOptionsMenu);
            RequestLayout();
        }

        internal static void Pause(Activity activity)
        {
            if (activity.IsResumed) activity.PerformPause();
        }

        internal static void Destroy(Activity activity)
        {
            if (activity.IsDestroyed) return;
            Pause(activity);
            activity.PerformDestroy();
            lock (Gate) ShownDialogs.RemoveAll(d => d.Owner == activity);
        }

        internal static void StartService(Intent intent) => Post(() =>
        {
            Service service;
            bool created = false;
            lock (Gate)
                if (!Services.TryGetValue(intent.ComponentType, out service))
                {
                    Services[intent.ComponentType] = service = Create<Service>(intent.ComponentType);
                    created = true;
                }
            if (created) service.OnCreate();
            service.OnStartCommand(intent, 0, Interlocked.Increment(ref _startId));
        });

        internal static bool StopService(Intent intent)
        {
            lock (Gate)
                if (!Services.ContainsKey(intent.ComponentType)) return false;
            Post(() =>
            {
                Service service;
                lock (Gate)
                    if (!Services.Remove(intent.ComponentType, out service)) return;
                service.OnDestroy();
            });
            return true;
        }

        internal static void ShowDialog(Dialog dialog)
        {
            lock (Gate)
            {
                ShownDialogs.Remove(dialog);
                ShownDialogs.Add(dialog);
            }
            RequestLayout();
        }

        internal static bool RemoveDialog(Dialog dialog)
        {
            lock (Gate) return ShownDialogs.Remove(dialog);
        }

        /// <summary>Schedules a layout pass: lists and spinners marked dirty in the top window and its dialogs re-draw their rows.</summary>
        internal static void RequestLayout()
        {
            var looper = Looper;
            if (looper == null) return;
            lock (Gate)
            {
                if (_layoutScheduled) return;
                _layoutScheduled = true;
            }
            looper.Enqueue(LayoutPass);
        }

        static void LayoutPass()
        {
            lock (Gate) _layoutScheduled = false;
            var roots = Dialogs.Select(d => d.Window.DecorView).Prepend(Top?.Window.DecorView).Where(r => r != null).ToList();
            for (int round = 0; round < 10; round++)
            {
                var populated = false;
                foreach (var root in roots) Populate(root, ref populated);
                if (!populated) break;
            }
        }

        static void Populate(View view, ref bool populated)
        {
            if (view.Visibility == ViewStates.Gone) return;
            if (view is Android.Widget.AdapterView list && list.Dirty)
            {
                list.Dirty = false;
                populated = true;
                list.Populate();
            }
            if (view is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++) Populate(group.GetChildAt(i), ref populated);
        }
    }
}
