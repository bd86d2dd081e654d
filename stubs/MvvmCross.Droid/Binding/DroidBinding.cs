// Stand-in for MvvmCross.Binding.Droid: binding inflation of layouts (local:MvxBind) and the Android view targets.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Platform.Platform;

namespace MvvmCross.Binding.Droid.BindingContext
{
    public interface IMvxAndroidBindingContext : IMvxBindingContext
    {
        IMvxLayoutInflaterHolder LayoutInflaterHolder { get; set; }

        View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot);
    }

    internal sealed class MvxSimpleLayoutInflaterHolder : IMvxLayoutInflaterHolder
    {
        public MvxSimpleLayoutInflaterHolder(LayoutInflater inflater)
        {
            LayoutInflater = inflater;
        }

        public LayoutInflater LayoutInflater { get; }
    }

    /// <summary>Inflates layouts binding each view's local:MvxBind to this context's DataContext.</summary>
    public class MvxAndroidBindingContext : MvxBindingContext, IMvxAndroidBindingContext
    {
        internal const string ResAuto = "http://schemas.android.com/apk/res-auto";

        [ThreadStatic]
        private static MvxAndroidBindingContext _current;

        public MvxAndroidBindingContext(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder, object source = null) : base(source)
        {
            Context = context;
            LayoutInflaterHolder = layoutInflaterHolder;
        }

        /// <summary>The context inflating on this thread, for list views built from XML that make their own adapter.</summary>
        internal static MvxAndroidBindingContext Current => _current;

        public Context Context { get; set; }

        public IMvxLayoutInflaterHolder LayoutInflaterHolder { get; set; }

        public View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot)
        {
            var created = new List<(View View, string Bind)>();
            var inflater = (LayoutInflaterHolder?.LayoutInflater ?? LayoutInflater.From(Context)).CloneInContext(Context);
            inflater.ViewCreated = (view, attrs) =>
            {
                // Only MvxBind is read here, so a local:MvxLang attribute, which MvvmCross also
                // binds, is ignored.
                if (attrs.GetAttributeValue(ResAuto, "MvxBind") is string bind)
                    created.Add((view, bind));
            };
            var outer = _current;
            _current = this;
            View root;
            try
            {
                root = inflater.Inflate(resourceId, viewGroup, attachToRoot);
            }
            finally
            {
                _current = outer;
            }
            foreach (var (view, bind) in created)
                foreach (var spec in MvxBindingSpec.Parse(bind))
                    Bind(view, spec);
            return root;
        }

        /// <summary>The layout id of an attribute written "@layout/name" (0 when absent).</summary>
        internal static int ReadLayoutId(Context context, IAttributeSet attrs, string name)
        {
            var value = attrs?.GetAttributeValue(ResAuto, name);
            return value == null ? 0 : context.Resources.GetIdentifier(value.Substring(value.IndexOf('/') + 1), "layout", context.PackageName);
        }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup)
            => ((IMvxAndroidBindingContext)owner.BindingContext).BindingInflate(resourceId, viewGroup, viewGroup != null);
    }
}

namespace MvvmCross.Binding.Droid.Target
{
    /// <summary>Chooses how a named target of a view is set: Visibility/Visible/Hidden, a property (two-way where
    /// the view reports user edits: EditText.Text, CompoundButton.Checked, MvxSpinner.SelectedItem), or an event running a command.</summary>
    internal static class MvxTargetBindings
    {
        public static string DefaultName(object target)
        {
            switch (target)
            {
                case CompoundButton _: return "Checked";
                case Button _: return "Click";
                case TextView _: return "Text";
                case MvxSpinner _: return "SelectedItem";
                case MvxListView _: case MvxExpandableListView _: case MvxLinearLayout _: case MvxAdapter _: return "ItemsSource";
                default: return "Click";
            }
        }

        public static MvxTargetBinding Create(object target, string name)
        {
            if (target is View view && (name == "Visibility" || name == "Visible" || name == "Hidden"))
                return new MvxVisibilityTargetBinding(view, name);
            var property = MvxReflection.FindProperty(target.GetType(), name);
            if (property?.GetSetMethod() != null)
                return new MvxPropertyTargetBinding(target, property, ChangeEvent(target, name));
            var targetEvent = target.GetType().GetEvent(name);
            if (targetEvent != null)
                return new MvxEventCommandTargetBinding(target, targetEvent);
            MvxTrace.Trace(MvxTraceLevel.Error, $"No binding target {name} on {target.GetType().Name}");
            return null;
        }

        /// <summary>
        /// Only these three pairs get a change event and so a two-way binding. Any other settable
        /// property, SeekBar.Progress for one, is updated only from the source here, while
        /// MvvmCross registers two-way bindings for more Android targets, SeekBar.Progress among
        /// them.
        /// </summary>
        private static string ChangeEvent(object target, string name)
        {
            if (target is EditText && name == "Text")
                return nameof(EditText.TextChanged);
            if (target is CompoundButton && name == "Checked")
                return nameof(CompoundButton.CheckedChange);
            if (target is MvxSpinner && name == "SelectedItem")
                return nameof(MvxSpinner.ItemSelected);
            return null;
        }
    }

    /// <summary>Visibility takes ViewStates, a bool (true shows) or a plugin visibility (Visible/Hidden/Collapsed);
    /// Visible shows on a true value and Hidden hides on one, both using Gone.</summary>
    internal sealed class MvxVisibilityTargetBinding : MvxTargetBinding
    {
        private readonly View _view;
        private readonly string _name;

        public MvxVisibilityTargetBinding(View view, string name)
        {
            _view = view;
            _name = name;
        }

        public override Type TargetType => _name == "Visibility" ? typeof(ViewStates) : typeof(bool);

        public override void SetValue(object value)
        {
            if (value is ViewStates state)
            {
                _view.Visibility = state;
                return;
            }
            if (value is Enum visibility)
            {
                var text = visibility.ToString();
                _view.Visibility = text == "Visible" ? ViewStates.Visible : text == "Hidden" ? ViewStates.Invisible : ViewStates.Gone;
                return;
            }
            var shown = value is bool flag ? flag : value != null;
            _view.Visibility = (_name == "Hidden" ? !shown : shown) ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
