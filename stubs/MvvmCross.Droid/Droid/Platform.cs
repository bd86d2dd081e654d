// Stand-in for MvvmCross.Droid.Platform: the Android setup (registrations, plugins, app, view lookup, app start) and the UI thread.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Headless;
using Android.OS;
using MvvmCross.Binding;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Platform.Platform;
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Platform.Droid.Platform
{
    public interface IMvxAndroidCurrentTopActivity
    {
        Activity Activity { get; }
    }
}

namespace MvvmCross.Droid.Platform
{
    public abstract class MvxAndroidSetup
    {
        protected MvxAndroidSetup(Context applicationContext)
        {
            ApplicationContext = applicationContext;
        }

        public Context ApplicationContext { get; }

        /// <summary>
        /// Registers the trace, the UI-thread dispatcher, the top activity and the presenter; runs the app assembly's
        /// bootstrap actions (plugins), then CreateApp and its Initialize; then the view lookup and the app's value
        /// converters; last, the app start shows the first view model through the presenter.
        /// </summary>
        public virtual void Initialize()
        {
            var assembly = GetType().Assembly;
            var trace = CreateDebugTrace();
            if (trace != null)
                Mvx.RegisterSingleton(trace);
            Mvx.RegisterSingleton<IMvxMainThreadDispatcher>(new MvxAndroidMainThreadDispatcher());
            Mvx.RegisterSingleton<IMvxAndroidCurrentTopActivity>(new MvxAndroidCurrentTopActivity());
            var presenter = CreateViewPresenter();
            Mvx.RegisterSingleton(presenter);
            Mvx.RegisterSingleton<IMvxViewPresenter>(presenter);
            foreach (var type in assembly.GetTypes().Where(t => !t.IsAbstract && typeof(IMvxBootstrapAction).IsAssignableFrom(t)))
                ((IMvxBootstrapAction)Activator.CreateInstance(type)).Run();
            var app = CreateApp();
            Mvx.RegisterSingleton(app);
            app.Initialize();
            MvxAndroidViewPresenter.AddViews(assembly);
            MvxValueConverters.RegisterAll(assembly);
            Mvx.Resolve<IMvxAppStart>().Start();
        }

        protected abstract IMvxApplication CreateApp();

        protected virtual IMvxTrace CreateDebugTrace() => null;

        protected virtual IDictionary<string, string> ViewNamespaceAbbreviations
            => new Dictionary<string, string> { ["Mvx"] = "MvvmCross.Binding.Droid.Views" };

        protected virtual IMvxAndroidViewPresenter CreateViewPresenter() => new MvxAndroidViewPresenter();
    }

    /// <summary>The activity on top of the phone's back stack.</summary>
    internal sealed class MvxAndroidCurrentTopActivity : IMvxAndroidCurrentTopActivity
    {
        public Activity Activity => Device.Top;
    }

    /// <summary>Runs the action at once on the UI thread, else posts it there; with no UI thread (the app has ended) nothing runs.</summary>
    internal sealed class MvxAndroidMainThreadDispatcher : IMvxMainThreadDispatcher
    {
        public bool RequestMainThreadAction(Action action, bool maskExceptions = true)
        {
            Action run = !maskExceptions ? action : () =>
            {
                try
                {
                    action();
                }
                catch (Exception exception)
                {
                    MvxTrace.Trace(MvxTraceLevel.Error, $"Exception masked on the main thread: {exception}");
                }
            };
            var context = Application.SynchronizationContext;
            if (context == null)
                return false;
            if (Looper.MyLooper() != null)
                run();
            else
                context.Post(_ => run(), null);
            return true;
        }
    }
}
