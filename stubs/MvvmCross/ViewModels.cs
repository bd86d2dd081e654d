// Stand-in for MvvmCross.Core (view models, commands, navigation requests, app start), written from the app's calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Platform;

namespace MvvmCross.Core.Views
{
    public interface IMvxViewPresenter
    {
        void Show(MvxViewModelRequest request);
        void Close(IMvxViewModel viewModel);
    }
}

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxViewModel
    {
        void Start();
    }

    /// <summary>PropertyChanged goes through the main-thread dispatcher when one is registered.</summary>
    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
            => RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);

        public void RaisePropertyChanged([CallerMemberName] string whichProperty = "")
        {
            var args = new PropertyChangedEventArgs(whichProperty);
            MvxMainThread.Run(() => PropertyChanged?.Invoke(this, args));
        }

        public void RaiseAllPropertiesChanged() => RaisePropertyChanged(string.Empty);

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }
    }

    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public virtual void Start()
        {
        }

        protected bool ShowViewModel<TViewModel>() where TViewModel : IMvxViewModel
            => ShowViewModel<TViewModel>((IDictionary<string, string>)null);

        /// <summary>The object's simple properties become the request's values (MvxParameters.ToSimplePropertyDictionary).</summary>
        protected bool ShowViewModel<TViewModel>(object parameterValuesObject) where TViewModel : IMvxViewModel
            => ShowViewModel<TViewModel>(MvxParameters.ToSimplePropertyDictionary(parameterValuesObject));

        protected bool ShowViewModel<TViewModel>(IDictionary<string, string> parameterValues) where TViewModel : IMvxViewModel
            => Present(p => p.Show(new MvxViewModelRequest(typeof(TViewModel), parameterValues)));

        protected bool Close(IMvxViewModel viewModel) => Present(p => p.Close(viewModel));

        /// <summary>False when no presenter is registered; otherwise the presenter runs on the main thread.</summary>
        internal static bool Present(Action<IMvxViewPresenter> action)
            => Mvx.TryResolve(out IMvxViewPresenter presenter) && MvxMainThread.Run(() => action(presenter));
    }

    public class MvxViewModelRequest
    {
        public MvxViewModelRequest(Type viewModelType, IDictionary<string, string> parameterValues)
        {
            ViewModelType = viewModelType;
            ParameterValues = parameterValues ?? new Dictionary<string, string>();
        }

        public Type ViewModelType { get; }

        public IDictionary<string, string> ParameterValues { get; }
    }

    /// <summary>Converts navigation values to and from strings with the invariant culture.</summary>
    internal static class MvxParameters
    {
        internal static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                   || type == typeof(Guid) || type == typeof(DateTime);
        }

        internal static IDictionary<string, string> ToSimplePropertyDictionary(object values)
        {
            if (values is IDictionary<string, string> dictionary)
                return dictionary;
            var result = new Dictionary<string, string>();
            if (values == null)
                return result;
            foreach (var property in values.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0 || !IsSimple(property.PropertyType))
                    continue;
                var value = property.GetValue(values);
                result[property.Name] = value is DateTime date ? date.ToString("o", CultureInfo.InvariantCulture)
                    : Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            return result;
        }

        /// <summary>A missing or unreadable value gives null or the type's default, with an error trace.</summary>
        internal static object Parse(string text, Type type, string name)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (text == null)
                {
                    if (type.IsValueType && target == type)
                        MvxTrace.Trace(MvxTraceLevel.Error, $"No value for parameter {name}; using the default");
                    return null;
                }
                if (target == typeof(string)) return text;
                if (target.IsEnum) return Enum.Parse(target, text, true);
                if (target == typeof(Guid)) return Guid.Parse(text);
                if (target == typeof(DateTime)) return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                return Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
            }
            catch (Exception exception) when (exception is FormatException || exception is OverflowException || exception is ArgumentException)
            {
                MvxTrace.Trace(MvxTraceLevel.Error, $"Cannot read '{text}' as {target.Name} for parameter {name}");
                return null;
            }
        }
    }

    /// <summary>
    /// Builds a requested view model: IoC construction, then every public Init with the request's
    /// values by parameter name (a single complex parameter is built from its property names), then Start.
    /// </summary>
    public class MvxViewModelLoader
    {
        public IMvxViewModel LoadViewModel(MvxViewModelRequest request)
        {
            var viewModel = (IMvxViewModel)Mvx.IocConstruct(request.ViewModelType);
            var values = request.ParameterValues;
            foreach (var init in request.ViewModelType.GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == "Init"))
            {
                var parameters = init.GetParameters();
                var arguments = parameters.Length == 1 && !MvxParameters.IsSimple(parameters[0].ParameterType)
                    ? new[] { Build(parameters[0].ParameterType, values) }
                    : parameters.Select(p => values.TryGetValue(p.Name, out var text) || !p.HasDefaultValue
                        ? MvxParameters.Parse(text, p.ParameterType, p.Name)
                        : p.DefaultValue).ToArray();
                init.Invoke(viewModel, BindingFlags.DoNotWrapExceptions, null, arguments, null);
            }
            viewModel.Start();
            return viewModel;
        }

        private static object Build(Type type, IDictionary<string, string> values)
        {
            var result = Activator.CreateInstance(type);
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetSetMethod() != null && values.TryGetValue(property.Name, out var text))
                    property.SetValue(result, MvxParameters.Parse(text, property.PropertyType, property.Name));
            }
            return result;
        }
    }

    public interface IMvxApplication
    {
        void Initialize();
    }

    public interface IMvxAppStart
    {
        void Start(object hint = null);
    }

    public class MvxApplication : IMvxApplication
    {
        public virtual void Initialize()
        {
        }

        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
            => Mvx.RegisterSingleton<IMvxAppStart>(new MvxAppStart<TViewModel>());
    }

    /// <summary>Shows TViewModel through the presenter.</summary>
    public class MvxAppStart<TViewModel> : IMvxAppStart where TViewModel : IMvxViewModel
    {
        public void Start(object hint = null)
            => MvxViewModel.Present(p => p.Show(new MvxViewModelRequest(typeof(TViewModel), null)));
    }

    public interface IMvxCommand : ICommand
    {
    }

    public class MvxCommand : IMvxCommand
    {
        private readonly Action _execute;

        public MvxCommand(Action execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// CanExecute always answers true and CanExecuteChanged is never raised in this stub,
        /// unlike MvvmCross's MvxCommand, which also takes an optional canExecute function and
        /// raises the event through RaiseCanExecuteChanged.
        /// </summary>
        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute();
    }

    /// <summary>The parameter is converted to T; null gives T's default.</summary>
    public class MvxCommand<T> : IMvxCommand
    {
        private readonly Action<T> _execute;

        public MvxCommand(Action<T> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// As in the non-generic stub, every parameter counts as executable and CanExecuteChanged
        /// is never raised, unlike MvvmCross, where a canExecute function can be given and the
        /// event is raised through RaiseCanExecuteChanged.
        /// </summary>
        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter)
            => _execute(parameter == null ? default : parameter is T value ? value : (T)Convert.ChangeType(parameter, typeof(T), CultureInfo.InvariantCulture));
    }

    public class MvxObservableCollection<T> : ObservableCollection<T>
    {
        public MvxObservableCollection(IEnumerable<T> items) : base(items)
        {
        }
    }
}
