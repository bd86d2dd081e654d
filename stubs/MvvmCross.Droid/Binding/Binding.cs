// Stand-in for the MvvmCross binding engine: source paths over INotifyPropertyChanged, targets, converters and modes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Platform;

namespace MvvmCross.Binding
{
    /// <summary>
    /// OneTime and OneWayToSource, which MvvmCross also offers, are absent, so Mode=OneTime makes
    /// Enum.Parse throw in Parse.
    /// </summary>
    public enum MvxBindingMode
    {
        Default,
        OneWay,
        TwoWay
    }

    /// <summary>One "Target Path[, Converter=Name][, ConverterParameter=P][, Mode=OneWay]" entry of a binding.</summary>
    internal sealed class MvxBindingSpec
    {
        public string TargetName;
        public string SourcePath;
        public IMvxValueConverter Converter;
        public object ConverterParameter;
        public MvxBindingMode Mode;

        /// <summary>Parses "Prop Path; Prop2 Path2, Converter=Name" as written in local:MvxBind.</summary>
        public static IEnumerable<MvxBindingSpec> Parse(string text)
        {
            foreach (var entry in text.Split(';').Select(e => e.Trim()).Where(e => e.Length > 0))
            {
                // Splitting on every comma breaks a quoted ConverterParameter that contains one;
                // MvvmCross's Swiss parser honours the quotes.
                var parts = entry.Split(',').Select(p => p.Trim()).ToArray();
                var head = parts[0].Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
                var spec = new MvxBindingSpec { TargetName = head[0], SourcePath = head.Length > 1 ? head[1].Trim() : "" };
                foreach (var option in parts.Skip(1).Select(p => p.Split('=', 2)))
                {
                    var value = option.Length > 1 ? option[1].Trim().Trim('\'', '"') : null;
                    // Unknown options, FallbackValue among them, are dropped without notice;
                    // MvvmCross applies FallbackValue when the source gives no value.
                    switch (option[0].Trim())
                    {
                        case "Converter": spec.Converter = MvxValueConverters.Find(value); break;
                        // The parameter always stays a string here; MvvmCross's parser turns
                        // unquoted numbers and true or false into those types.
                        case "ConverterParameter": spec.ConverterParameter = value; break;
                        case "Mode": spec.Mode = (MvxBindingMode)Enum.Parse(typeof(MvxBindingMode), value, true); break;
                    }
                }
                yield return spec;
            }
        }
    }

    /// <summary>Converters known by name: the app's converter classes (suffix Converter/ValueConverter dropped) and plugins'.</summary>
    internal static class MvxValueConverters
    {
        private static readonly Dictionary<string, IMvxValueConverter> Named = new Dictionary<string, IMvxValueConverter>();

        public static void Register(string name, IMvxValueConverter converter)
        {
            lock (Named) Named[name] = converter;
        }

        public static void RegisterAll(Assembly assembly)
        {
            foreach (var type in assembly.GetTypes().Where(t => !t.IsAbstract && typeof(IMvxValueConverter).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null))
            {
                var name = type.Name;
                foreach (var suffix in new[] { "ValueConverter", "Converter" })
                    if (name.EndsWith(suffix) && name.Length > suffix.Length) { name = name.Substring(0, name.Length - suffix.Length); break; }
                Register(name, (IMvxValueConverter)Activator.CreateInstance(type));
            }
        }

        internal static IMvxValueConverter Find(string name)
        {
            lock (Named)
                if (Named.TryGetValue(name, out var converter))
                    return converter;
            MvxTrace.Trace(MvxTraceLevel.Error, $"No value converter named {name}");
            return null;
        }
    }

    /// <summary>Follows a dotted property path from a root object, listening to every INotifyPropertyChanged on the way.</summary>
    internal sealed class MvxSourcePath : IDisposable
    {
        private readonly string[] _parts;
        private readonly List<(INotifyPropertyChanged Source, PropertyChangedEventHandler Handler)> _listening = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        private object _root;

        public MvxSourcePath(string path)
        {
            // Paths split only on dots and FindProperty skips indexers, so indexed steps such as
            // Items[0], which MvvmCross supports, find nothing here.
            _parts = string.IsNullOrWhiteSpace(path) || path.Trim() == "." ? new string[0] : path.Split('.').Select(p => p.Trim()).ToArray();
        }

        public event Action Changed;

        public object Root
        {
            get => _root;
            set
            {
                _root = value;
                Listen();
            }
        }

        private void Listen()
        {
            Dispose();
            var current = _root;
            for (var i = 0; i < _parts.Length && current != null; i++)
            {
                if (current is INotifyPropertyChanged notifying)
                {
                    var name = _parts[i];
                    PropertyChangedEventHandler handler = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                        {
                            Listen();
                            Changed?.Invoke();
                        }
                    };
                    notifying.PropertyChanged += handler;
                    _listening.Add((notifying, handler));
                }
                current = MvxReflection.FindProperty(current.GetType(), _parts[i])?.GetValue(current);
            }
        }

        /// <summary>False when the root or an object on the path is missing.</summary>
        public bool TryGetValue(out object value) => Walk(_parts.Length, out value);

        /// <summary>Writes the last property of the path, converted to its type; nothing when the path is broken.</summary>
        public void SetValue(object value)
        {
            if (_parts.Length == 0 || !Walk(_parts.Length - 1, out var parent) || parent == null)
                return;
            var property = MvxReflection.FindProperty(parent.GetType(), _parts[_parts.Length - 1]);
            if (property?.GetSetMethod() != null && property.PropertyType.TryMakeSafeValue(value, out var safe))
                property.SetValue(parent, safe);
        }

        private bool Walk(int count, out object value)
        {
            value = _root;
            for (var i = 0; i < count; i++)
            {
                var property = value == null ? null : MvxReflection.FindProperty(value.GetType(), _parts[i]);
                if (property == null)
                {
                    value = null;
                    return false;
                }
                value = property.GetValue(value);
            }
            return _root != null;
        }

        public void Dispose()
        {
            foreach (var (source, handler) in _listening)
                source.PropertyChanged -= handler;
            _listening.Clear();
        }
    }

    /// <summary>The view end of a binding: sets a value and, for two-way targets, reports the user's edits.</summary>
    internal abstract class MvxTargetBinding : IDisposable
    {
        public event Action<object> ValueChanged;

        public virtual bool CanFeedBack => false;

        public virtual Type TargetType => typeof(object);

        public abstract void SetValue(object value);

        protected void FeedBack(object value) => ValueChanged?.Invoke(value);

        public virtual void Dispose()
        {
        }
    }

    /// <summary>A public property of the view; if an event reports its changes, the target is two-way.</summary>
    internal sealed class MvxPropertyTargetBinding : MvxTargetBinding
    {
        private readonly object _target;
        private readonly PropertyInfo _property;
        private readonly EventInfo _changed;
        private readonly Delegate _handler;

        public MvxPropertyTargetBinding(object target, PropertyInfo property, string changeEvent)
        {
            _target = target;
            _property = property;
            _changed = changeEvent == null ? null : target.GetType().GetEvent(changeEvent);
            if (_changed == null)
                return;
            _handler = Delegate.CreateDelegate(_changed.EventHandlerType, this, typeof(MvxPropertyTargetBinding).GetMethod(nameof(OnChanged), BindingFlags.NonPublic | BindingFlags.Instance));
            _changed.AddEventHandler(target, _handler);
        }

        public override bool CanFeedBack => _changed != null;

        public override Type TargetType => _property.PropertyType;

        public override void SetValue(object value)
        {
            if (_property.PropertyType.TryMakeSafeValue(value, out var safe))
                _property.SetValue(_target, safe);
        }

        private void OnChanged(object sender, EventArgs args) => FeedBack(_property.GetValue(_target));

        public override void Dispose() => _changed?.RemoveEventHandler(_target, _handler);
    }

    /// <summary>An event of the view (such as Click) that runs the bound command when it can execute.</summary>
    internal sealed class MvxEventCommandTargetBinding : MvxTargetBinding
    {
        private readonly object _target;
        private readonly EventInfo _event;
        private readonly Delegate _handler;
        private System.Windows.Input.ICommand _command;

        public MvxEventCommandTargetBinding(object target, EventInfo targetEvent)
        {
            _target = target;
            _event = targetEvent;
            _handler = Delegate.CreateDelegate(_event.EventHandlerType, this, typeof(MvxEventCommandTargetBinding).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance));
            _event.AddEventHandler(target, _handler);
        }

        public override Type TargetType => typeof(System.Windows.Input.ICommand);

        /// <summary>
        /// The view's Enabled is left alone; MvvmCross's Android click binding sets it from
        /// CanExecute and follows CanExecuteChanged.
        /// </summary>
        public override void SetValue(object value) => _command = value as System.Windows.Input.ICommand;

        private void OnEvent(object sender, EventArgs args)
        {
            if (_command != null && _command.CanExecute(null))
                _command.Execute(null);
        }

        public override void Dispose() => _event.RemoveEventHandler(_target, _handler);
    }

    /// <summary>
    /// Joins a source path to a target: source changes reach the view on the main thread (converted if
    /// a converter is given); for two-way targets the view's changes go back to the source.
    /// </summary>
    internal sealed class MvxFullBinding : IDisposable
    {
        private readonly MvxSourcePath _source;
        private readonly MvxTargetBinding _target;
        private readonly MvxBindingSpec _spec;
        private bool _updatingTarget;

        public MvxFullBinding(MvxBindingSpec spec, MvxTargetBinding target)
        {
            _spec = spec;
            _target = target;
            _source = new MvxSourcePath(spec.SourcePath);
            _source.Changed += UpdateTarget;
            var twoWay = spec.Mode == MvxBindingMode.TwoWay || spec.Mode == MvxBindingMode.Default && target.CanFeedBack;
            if (twoWay)
                _target.ValueChanged += UpdateSource;
        }

        public object DataContext
        {
            set
            {
                _source.Root = value;
                UpdateTarget();
            }
        }

        private void UpdateTarget()
        {
            var available = _source.TryGetValue(out var value);
            Action set = () =>
            {
                _updatingTarget = true;
                try
                {
                    if (available && _spec.Converter != null)
                        value = _spec.Converter.Convert(value, _target.TargetType, _spec.ConverterParameter, CultureInfo.CurrentUICulture);
                    _target.SetValue(value);
                }
                catch (Exception exception)
                {
                    Trace(exception);
                }
                finally
                {
                    _updatingTarget = false;
                }
            };
            if (Mvx.TryResolve(out IMvxMainThreadDispatcher dispatcher))
                dispatcher.RequestMainThreadAction(set, false);
            else
                set();
        }

        private void UpdateSource(object value)
        {
            if (_updatingTarget)
                return;
            try
            {
                if (_spec.Converter != null)
                    value = _spec.Converter.ConvertBack(value, null, _spec.ConverterParameter, CultureInfo.CurrentUICulture);
                _source.SetValue(value);
            }
            catch (Exception exception)
            {
                Trace(exception);
            }
        }

        private void Trace(Exception exception)
            => MvxTrace.Trace(MvxTraceLevel.Error, $"Problem seen during binding execution for {_spec.TargetName} {_spec.SourcePath}: {exception}");

        public void Dispose()
        {
            _source.Dispose();
            _target.Dispose();
        }
    }

    internal static class MvxReflection
    {
        /// <summary>The most derived public instance property of that name (a "new" property hides the base one).</summary>
        public static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var property = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null && property.GetIndexParameters().Length == 0)
                    return property;
            }
            return null;
        }
    }
}

namespace MvvmCross.Binding.Extensions
{
    public static class MvxSafeValueExtensions
    {
        /// <summary>Converts a bound value to the property type: strings parsed invariantly, anything to string by ToString.</summary>
        public static bool TryMakeSafeValue(this Type type, object value, out object result)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            result = null;
            try
            {
                if (value == null || value is string text && text.Length == 0 && target != typeof(string))
                    result = type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
                else if (type.IsInstanceOfType(value))
                    result = value;
                else if (target == typeof(string))
                    result = Convert.ToString(value, CultureInfo.InvariantCulture);
                else if (target.IsEnum)
                    result = value is string name ? Enum.Parse(target, name, true) : Enum.ToObject(target, value);
                else
                    result = Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception exception) when (exception is FormatException || exception is InvalidCastException || exception is OverflowException || exception is ArgumentException)
            {
                return false;
            }
        }
    }
}

namespace MvvmCross.Binding.ExtensionMethods
{
    public static class MvxEnumerableExtensions
    {
        internal static int Count(this IEnumerable enumerable)
        {
            if (enumerable is ICollection collection)
                return collection.Count;
            var count = 0;
            foreach (var unused in enumerable)
                count++;
            return count;
        }

        public static object ElementAt(this IEnumerable enumerable, int position)
        {
            if (enumerable is IList list)
                return list[position];
            foreach (var item in enumerable)
                if (position-- == 0)
                    return item;
            throw new ArgumentOutOfRangeException(nameof(position));
        }

        internal static int GetPosition(this IEnumerable enumerable, object value)
        {
            var position = 0;
            foreach (var item in enumerable)
            {
                if (Equals(item, value))
                    return position;
                position++;
            }
            return -1;
        }
    }
}
