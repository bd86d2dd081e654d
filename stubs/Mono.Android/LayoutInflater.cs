// Stand-in for Android.Views.LayoutInflater: builds views from the app's Resources/layout/*.axml on the headless phone.
//
// Hooks for the binding layer:
// - LayoutInflater.Factory (LayoutInflater.IFactory): View OnCreateView(string name, Context context, IAttributeSet attrs)
//   is asked first for every tag, with the name as written ("TextView", "Mvx.MvxListView",
//   "android.support.v4.widget.DrawerLayout"); null lets the inflater build the view itself.
// - LayoutInflater.ViewCreated (Action<View, IAttributeSet>): called for every view built from XML, once its
//   children are inflated and it has been added to its parent (a root inflated with attachToRoot false has none).
// - CloneInContext(context) gives a new inflater for that context carrying both hooks.
// Tags: bare names are looked up in Android.Widget, Android.Views, Android.Webkit; "Mvx.X" is
// MvvmCross.Binding.Droid.Views.X; a dotted name matches a type's full name in any loaded assembly, ignoring case.
// Views are built through a (Context, IAttributeSet) constructor when present, else (Context).
// <include layout="@layout/x"/> is supported. Ids, texts and colours are resolved through the app's Resource class.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Headless;
using Android.Util;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly Dictionary<string, Type> Tags = new Dictionary<string, Type>();
        static Dictionary<string, Type> _allTypes;
        static int _assemblyCount;

        public LayoutInflater(Context context) { Context = context; }

        public Context Context { get; }

        public IFactory Factory { get; set; }

        public Action<View, IAttributeSet> ViewCreated { get; set; }

        public static LayoutInflater From(Context context) => (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);

        public LayoutInflater CloneInContext(Context newContext) =>
            new LayoutInflater(newContext) { Factory = Factory, ViewCreated = ViewCreated };

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Build(Device.Layout(resource), root, attachToRoot && root != null);
            return attachToRoot && root != null ? root : view;
        }

        View Build(XElement element, ViewGroup parent, bool attach, string idOverride = null)
        {
            if (element.Name.LocalName == "include")
            {
                var layout = element.Attribute("layout")?.Value;
                var included = Device.Layout(Device.ResourceId("Layout", layout?.Substring(layout.IndexOf('/') + 1)));
                // Only the include's id reaches the included root. Android also applies
                // layout_width, layout_height and the other layout_ attributes written on the
                // include tag.
                return Build(included, parent, attach, new XmlAttributeSet(element).Android("id"));
            }
            var attrs = new XmlAttributeSet(element);
            var name = element.Name.LocalName;
            var view = Factory?.OnCreateView(name, Context, attrs) ?? Create(name, attrs);
            if (idOverride != null) view.Id = Inflation.ResolveId(idOverride);
            if (parent != null) view.LayoutParameters = parent.GenerateLayoutParams(attrs);
            // The view is added to its parent before its children are built, whereas Android's
            // inflater builds the children first and adds the view afterwards.
            if (attach) parent.AddView(view);
            foreach (var child in element.Elements())
                Build(child, view as ViewGroup ?? throw new InvalidOperationException(name + " cannot hold child views"), true);
            view.FinishInflate();
            ViewCreated?.Invoke(view, attrs);
            return view;
        }

        View Create(string name, IAttributeSet attrs)
        {
            // Android reports this as an InflateException; here it is an
            // InvalidOperationException.
            var type = Resolve(name) ?? throw new InvalidOperationException("Error inflating class " + name);
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var withAttrs = type.GetConstructor(flags, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
            if (withAttrs != null) return (View)Invoke(withAttrs, Context, attrs);
            var view = (View)Invoke(type.GetConstructor(flags, null, new[] { typeof(Context) }, null)
                ?? throw new InvalidOperationException("No view constructor on " + type), Context);
            view.Id = Inflation.ResolveId(attrs.Android("id"));
            if (attrs.Android("visibility") is string v && v != "visible") view.Visibility = v == "gone" ? ViewStates.Gone : ViewStates.Invisible;
            return view;
        }

        static object Invoke(ConstructorInfo ctor, params object[] args)
        {
            try { return ctor.Invoke(args); }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        static Type Resolve(string name)
        {
            lock (Tags)
            {
                if (Tags.TryGetValue(name, out var known)) return known;
                Type type = null;
                if (!name.Contains('.'))
                    type = new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." }
                        .Select(ns => typeof(View).Assembly.GetType(ns + name)).FirstOrDefault(t => t != null);
                else
                {
                    var full = (name.StartsWith("Mvx.") ? "MvvmCross.Binding.Droid.Views." + name.Substring(4) : name).ToLowerInvariant();
                    var assemblies = AppDomain.CurrentDomain.GetAssemblies();
                    if (_allTypes == null || assemblies.Length != _assemblyCount)
                    {
                        _assemblyCount = assemblies.Length;
                        _allTypes = new Dictionary<string, Type>();
                        foreach (var assembly in assemblies.Where(a => !a.IsDynamic))
                        {
                            Type[] types;
                            try { types = assembly.GetTypes(); }
                            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                            foreach (var t in types.Where(t => typeof(View).IsAssignableFrom(t)))
                                _allTypes[t.FullName.Replace('+', '.').ToLowerInvariant()] = t;
                        }
                    }
                    _allTypes.TryGetValue(full, out type);
                }
                if (type != null) Tags[name] = type;
                return type;
            }
        }

        public interface IFactory
        {
            View OnCreateView(string name, Context context, IAttributeSet attrs);
        }
    }
}

namespace Android.Util
{
    public interface IAttributeSet
    {
        /// <summary>The value of the attribute with that local name in that namespace (any namespace when null).</summary>
        string GetAttributeValue(string namespaceUri, string name);

        /// <summary>The raw attributes as written: "android:id", "local:MvxBind" ... to their values.</summary>
        IReadOnlyDictionary<string, string> Attributes { get; }
    }

    sealed class XmlAttributeSet : IAttributeSet
    {
        readonly XAttribute[] _attributes;

        public XmlAttributeSet(XElement element)
        {
            _attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToArray();
            Attributes = _attributes.ToDictionary(a =>
            {
                var prefix = a.Name.Namespace == XNamespace.None ? null : element.GetPrefixOfNamespace(a.Name.Namespace);
                return prefix == null ? a.Name.LocalName : prefix + ":" + a.Name.LocalName;
            }, a => a.Value);
        }

        public IReadOnlyDictionary<string, string> Attributes { get; }

        public string GetAttributeValue(string namespaceUri, string name) =>
            _attributes.FirstOrDefault(a => a.Name.LocalName == name && (namespaceUri == null || a.Name.NamespaceName == namespaceUri))?.Value;
    }

    /// <summary>Reading android: attribute values as the views' constructors need them.</summary>
    static class Inflation
    {
        public const string AndroidNs = "http://schemas.android.com/apk/res/android";

        public static string Android(this IAttributeSet attrs, string name) => attrs?.GetAttributeValue(AndroidNs, name);

        public static int ResolveId(string value)
        {
            if (string.IsNullOrEmpty(value)) return -1;
            var name = value.Substring(value.IndexOf('/') + 1);
            return value.StartsWith("@android:") ? Device.FrameworkId(name) : Device.IdFor(name);
        }

        public static int Dimension(string value)
        {
            switch (value)
            {
                // Units are dropped rather than scaled by display density as on Android: "16dp"
                // and "16sp" both give 16, and a reference such as "@dimen/x" falls back to
                // WrapContent.
                case null: case "wrap_content": return Views.ViewGroup.LayoutParams.WrapContent;
                case "match_parent": case "fill_parent": return Views.ViewGroup.LayoutParams.MatchParent;
            }
            var digits = new string(value.TakeWhile(c => char.IsDigit(c) || c == '-').ToArray());
            return int.TryParse(digits, out var n) ? n : Views.ViewGroup.LayoutParams.WrapContent;
        }

        public static string ResolveText(string value)
        {
            if (value == null) return null;
            if (value.StartsWith("@string/")) return Device.Resources.Strings.TryGetValue(value.Substring(8), out var s) ? s : value;
            return value.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"");
        }

        /// <summary>"#..." or "@color/name"; null for other forms.</summary>
        public static Graphics.Color? ResolveColor(string value) =>
            value == null ? null
            : value.StartsWith("@color/") && Device.Resources.Colors.TryGetValue(value.Substring(7), out var c) ? c
            : value.StartsWith("#") ? Graphics.Color.ParseColor(value) : (Graphics.Color?)null;

        /// <summary>
        /// Only these names are known. Any other android:inputType name, such as textNoSuggestions,
        /// adds no flag, whereas Android maps it.
        /// </summary>
        static readonly Dictionary<string, Text.InputTypes> InputTypeNames = new Dictionary<string, Text.InputTypes>
        {
            ["text"] = Text.InputTypes.ClassText,
            ["textPassword"] = Text.InputTypes.ClassText | Text.InputTypes.TextVariationPassword,
            ["textEmailAddress"] = Text.InputTypes.ClassText | Text.InputTypes.TextVariationEmailAddress,
            ["textMultiLine"] = Text.InputTypes.ClassText | Text.InputTypes.TextFlagMultiLine,
            ["textCapCharacters"] = Text.InputTypes.ClassText | Text.InputTypes.TextFlagCapCharacters,
            ["number"] = Text.InputTypes.ClassNumber,
            ["numberDecimal"] = Text.InputTypes.ClassNumber | Text.InputTypes.NumberFlagDecimal,
            ["numberSigned"] = Text.InputTypes.ClassNumber | Text.InputTypes.NumberFlagSigned,
            ["numberPassword"] = Text.InputTypes.ClassNumber | Text.InputTypes.NumberVariationPassword,
            ["phone"] = Text.InputTypes.ClassPhone,
            ["date"] = Text.InputTypes.ClassDatetime,
            ["datetime"] = Text.InputTypes.ClassDatetime,
        };

        /// <summary>android:inputType names ("textPassword|textCapCharacters") as flags.</summary>
        public static Text.InputTypes InputType(string value) =>
            (value ?? "").Split('|').Aggregate(Text.InputTypes.Null, (t, n) => InputTypeNames.TryGetValue(n.Trim(), out var f) ? t | f : t);

        public static bool Flag(this IAttributeSet attrs, string name) => attrs.Android(name) == "true";
    }
}
