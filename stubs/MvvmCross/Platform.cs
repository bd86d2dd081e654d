// Stand-in for MvvmCross.Platform.* (main thread, trace, exceptions, converters, plugin bootstrap), written from the app's calls.
using System;
using System.Globalization;
using System.Reflection;

namespace MvvmCross.Platform.Core
{
    /// <summary>The platform registers one; without it actions run inline on the calling thread.</summary>
    public interface IMvxMainThreadDispatcher
    {
        bool RequestMainThreadAction(Action action, bool maskExceptions = true);
    }

    internal static class MvxMainThread
    {
        internal static bool Run(Action action, bool maskExceptions = true)
        {
            if (Mvx.TryResolve(out IMvxMainThreadDispatcher dispatcher))
                return dispatcher.RequestMainThreadAction(action, maskExceptions);
            action();
            return true;
        }
    }
}

namespace MvvmCross.Platform.Platform
{
    public enum MvxTraceLevel
    {
        Diagnostic,
        Warning,
        Error
    }

    public interface IMvxTrace
    {
        void Trace(MvxTraceLevel level, string tag, Func<string> message);
        void Trace(MvxTraceLevel level, string tag, string message);
        void Trace(MvxTraceLevel level, string tag, string message, params object[] args);
    }

    /// <summary>Writes to the IMvxTrace registered in Mvx (the platform's debug trace); a no-op until one is.</summary>
    public static class MvxTrace
    {
        public static void Trace(MvxTraceLevel level, string message, params object[] args)
        {
            if (!Mvx.TryResolve(out IMvxTrace trace))
                return;
            // The message may hold braces (exception texts), so it is formatted only when there are args.
            trace.Trace(level, "mvx", args == null || args.Length == 0 ? message : string.Format(message, args));
        }
    }
}

namespace MvvmCross.Platform.Tracing
{
    /// <summary>The app imports this namespace without using a member of it; the trace lives in MvvmCross.Platform.Platform.</summary>
    public static class MvxTracing
    {
    }
}

namespace MvvmCross.Platform.Exceptions
{
    public class MvxException : Exception
    {
        public MvxException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }

    public static class MvxExceptionExtensions
    {
        public static Exception MvxWrap(this Exception exception, string messageFormat, params object[] formatArguments)
            => new MvxException(string.Format(messageFormat, formatArguments), exception);
    }
}

namespace MvvmCross.Platform.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        object IMvxValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => Convert(value is TFrom from ? from : default, targetType, parameter, culture);

        object IMvxValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException($"{GetType().Name} converts one way only");

        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}

namespace MvvmCross.Platform.Plugins
{
    public interface IMvxPluginLoader
    {
        void EnsureLoaded();
    }

    public interface IMvxBootstrapAction
    {
        void Run();
    }

    /// <summary>Runs the plugin's loader, read from its public static readonly field Instance.</summary>
    public class MvxPluginBootstrapAction<TPluginLoader> : IMvxBootstrapAction where TPluginLoader : IMvxPluginLoader
    {
        public virtual void Run()
        {
            var field = typeof(TPluginLoader).GetField("Instance", BindingFlags.Public | BindingFlags.Static);
            ((IMvxPluginLoader)field.GetValue(null)).EnsureLoaded();
        }
    }
}
