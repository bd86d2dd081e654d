// Stand-in for MvvmCross.Binding.BindingContext: binding contexts and the fluent binding sets, written from the app's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using MvvmCross.Binding.Droid.Target;
using MvvmCross.Platform.Converters;

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    public interface IMvxBindingContext
    {
        object DataContext { get; set; }

        void DelayBind(Action action);

        void ClearAllBindings();
    }

    /// <summary>Holds a view's bindings; a new DataContext rebinds them all and runs the delayed bind actions.</summary>
    public class MvxBindingContext : IMvxBindingContext
    {
        private readonly List<MvxFullBinding> _bindings = new List<MvxFullBinding>();
        private readonly List<Action> _delayed = new List<Action>();
        private object _dataContext;

        public MvxBindingContext(object dataContext = null)
        {
            _dataContext = dataContext;
        }

        public object DataContext
        {
            get => _dataContext;
            set
            {
                if (ReferenceEquals(_dataContext, value))
                    return;
                _dataContext = value;
                foreach (var binding in _bindings.ToList())
                    binding.DataContext = value;
                if (value == null)
                    return;
                var delayed = _delayed.ToList();
                _delayed.Clear();
                delayed.ForEach(action => action());
            }
        }

        /// <summary>Runs at once when there is a DataContext, else when one is set.</summary>
        public void DelayBind(Action action)
        {
            if (_dataContext != null)
                action();
            else
                _delayed.Add(action);
        }

        internal void Bind(object target, MvxBindingSpec spec)
        {
            var targetBinding = MvxTargetBindings.Create(target, spec.TargetName);
            if (targetBinding == null)
                return;
            var binding = new MvxFullBinding(spec, targetBinding);
            _bindings.Add(binding);
            binding.DataContext = _dataContext;
        }

        public void ClearAllBindings()
        {
            _bindings.ForEach(b => b.Dispose());
            _bindings.Clear();
        }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TOwner, TSource> CreateBindingSet<TOwner, TSource>(this TOwner owner)
            where TOwner : class, IMvxBindingContextOwner
            => new MvxFluentBindingDescriptionSet<TOwner, TSource>(owner);

        public static void DelayBind(this IMvxBindingContextOwner owner, Action action) => owner.BindingContext.DelayBind(action);
    }

    public class MvxFluentBindingDescriptionSet<TOwner, TSource> where TOwner : class, IMvxBindingContextOwner
    {
        private readonly TOwner _owner;
        private readonly List<(object Target, MvxBindingSpec Spec)> _descriptions = new List<(object, MvxBindingSpec)>();

        public MvxFluentBindingDescriptionSet(TOwner owner)
        {
            _owner = owner;
        }

        public MvxFluentBindingDescription<TChild, TSource> Bind<TChild>(TChild target) where TChild : class
        {
            var spec = new MvxBindingSpec { SourcePath = "" };
            _descriptions.Add((target, spec));
            return new MvxFluentBindingDescription<TChild, TSource>(target, spec);
        }

        public void Apply()
        {
            // The cast throws InvalidCastException when the owner's binding context is any other
            // IMvxBindingContext implementation, whereas MvvmCross applies a binding set through
            // the interface.
            var context = (MvxBindingContext)_owner.BindingContext;
            foreach (var (target, spec) in _descriptions)
                context.Bind(target, spec.TargetName == null ? new MvxBindingSpec { TargetName = MvxTargetBindings.DefaultName(target), SourcePath = spec.SourcePath, Converter = spec.Converter, ConverterParameter = spec.ConverterParameter, Mode = spec.Mode } : spec);
            _descriptions.Clear();
        }
    }

    public class MvxFluentBindingDescription<TTarget, TSource> where TTarget : class
    {
        private readonly TTarget _target;
        private readonly MvxBindingSpec _spec;

        internal MvxFluentBindingDescription(TTarget target, MvxBindingSpec spec)
        {
            _target = target;
            _spec = spec;
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(string targetPropertyName)
        {
            _spec.TargetName = targetPropertyName;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetProperty)
            => For(Path(targetProperty.Body));

        public MvxFluentBindingDescription<TTarget, TSource> To(string sourcePath)
        {
            _spec.SourcePath = sourcePath;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourceProperty)
            => To(Path(sourceProperty.Body));

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(IMvxValueConverter converter, object converterParameter = null)
        {
            _spec.Converter = converter;
            _spec.ConverterParameter = converterParameter;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> OneWay()
        {
            _spec.Mode = MvxBindingMode.OneWay;
            return this;
        }

        /// <summary>"a.B.C" from x => x.B.C, skipping the conversion to object.</summary>
        private static string Path(Expression body)
        {
            var names = new List<string>();
            while (body is UnaryExpression unary)
                body = unary.Operand;
            // Only a chain of property or field accesses is read, so an indexer ends the walk: x
            // => x.Items[0].Name gives "Name" and x => x.Items[0] gives an empty path. The
            // expression parser of MvvmCross also reads indexers.
            for (var member = body as MemberExpression; member != null; member = member.Expression as MemberExpression)
                names.Insert(0, member.Member.Name);
            return string.Join(".", names);
        }
    }
}
