// Stand-in for Android.Content (+ .PM, .Res) and Android.Provider on the headless phone: contexts, intents, package info, resources, settings.
using System;
using System.Collections.Generic;
using Android.Content.PM;
using Android.Content.Res;
using Android.Headless;
using Android.OS;
using Android.Views;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";
        public const string NotificationService = "notification";
        public const string InputMethodService = "input_method";

        LayoutInflater _inflater;

        public Context ApplicationContext => Device.App;
        public Resources Resources => Device.Resources;
        public Resources.Theme Theme => Device.Resources.AppTheme;
        public PackageManager PackageManager => Device.PackageManager;
        public string PackageName => Device.PackageManager.PackageName;
        public Java.IO.File CacheDir => new Java.IO.File(Device.CacheFolder);
        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public string GetString(int resId) => Resources.GetString(resId);

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case LayoutInflaterService: return _inflater ??= new LayoutInflater(this);
                case NotificationService: return Device.NotificationManager;
                case InputMethodService: return Device.InputMethodManager;
            }
            return null;
        }

        public virtual void StartActivity(Intent intent) => Device.StartActivity(intent);

        public void StartService(Intent service) => Device.StartService(service);

        public bool StopService(Intent service) => Device.StopService(service);
    }

    public class ContextWrapper : Context
    {
        /// <summary>
        /// Always the app object here, unlike Android, where the base context is the context the
        /// wrapper was built on.
        /// </summary>
        public Context BaseContext => Device.App;
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        ClearTask = 0x8000,
        NewTask = 0x10000000,
    }

    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3,
    }

    public class ContentResolver : Java.Lang.Object
    {
    }

    public class ActivityNotFoundException : Exception
    {
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }

        public int Which { get; }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        public Intent(string action) { Action = action; }

        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

        /// <summary>
        /// The context argument is ignored and only the class is kept, whereas Android builds a
        /// component name from the context's package and the class.
        /// </summary>
        public Intent(Context packageContext, System.Type type) { ComponentType = type; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public ActivityFlags Flags { get; set; }

        /// <summary>The activity or service class this intent names (null for an intent to another app).</summary>
        public System.Type ComponentType { get; set; }

        /// <summary>Null until an extra is put, as on Android.</summary>
        public Bundle Extras { get; private set; }

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        public Intent SetType(string type) { Type = type; Data = null; return this; }

        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, string[] value) => Put(name, value);

        Intent Put(string name, object value)
        {
            (Extras ??= new Bundle()).Put(name, value);
            return this;
        }

        public string GetStringExtra(string name) => Extras?.GetString(name);

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).Put(ExtraIntent, target).Put(ExtraTitle, title);

        public override string ToString()
        {
            var parts = new List<string> { Action ?? ComponentType?.Name };
            if (Data != null) parts.Add(Data.ToString());
            if (Type != null) parts.Add("type=" + Type);
            if (Extras != null)
                foreach (var key in Extras.KeySet())
                {
                    var value = Extras.Get(key);
                    parts.Add(key.Replace("android.intent.extra.", "") + "=" +
                        (value is string[] a ? "[" + string.Join(", ", a) + "]" : value));
                }
            return string.Join(" ", parts);
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
    }

    /// <summary>Answers from the app's Properties/AndroidManifest.xml.</summary>
    public class PackageManager : Java.Lang.Object
    {
        internal string PackageName, VersionName;

        /// <summary>
        /// Only the app's own package is known, and flags are ignored. Any other name throws
        /// InvalidOperationException, whereas Android finds any installed package and throws
        /// PackageManager.NameNotFoundException.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            if (packageName != PackageName) throw new InvalidOperationException("NameNotFoundException: " + packageName);
            return new PackageInfo { VersionName = VersionName };
        }
    }
}

namespace Android.Content.Res
{
    /// <summary>Strings and colours from the app's Resources/values/*.xml, looked up by the name its Resource class gives the id.</summary>
    public class Resources : Java.Lang.Object
    {
        internal readonly Dictionary<string, string> Strings = new Dictionary<string, string>();
        internal readonly Dictionary<string, Android.Graphics.Color> Colors = new Dictionary<string, Android.Graphics.Color>();
        internal readonly Theme AppTheme = new Theme();

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        public string GetString(int id) => Lookup(Strings, "String", id);

        /// <summary>
        /// The theme is ignored, unlike Android, which uses it to resolve themed colours.
        /// </summary>
        public Android.Graphics.Color GetColor(int id, Theme theme) => Lookup(Colors, "Color", id);

        /// <summary>The id of a resource by name and type ("layout", "id", "drawable", "string", "color"); 0 when unknown.</summary>
        public int GetIdentifier(string name, string defType, string defPackage) =>
            Device.ResourceId(char.ToUpperInvariant(defType[0]) + defType.Substring(1), name);

        static T Lookup<T>(Dictionary<string, T> values, string kind, int id)
        {
            var name = Device.ResourceName(kind, id);
            if (name != null && values.TryGetValue(name, out var value)) return value;
            // Android throws Resources.NotFoundException here; this stub throws
            // InvalidOperationException with that name in the message.
            throw new InvalidOperationException($"Resources.NotFoundException: {kind} 0x{id:x} ({name})");
        }

        public class Theme : Java.Lang.Object
        {
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>
            /// The resolver is ignored and every setting except android_id reads as null, whereas
            /// Android returns the stored value of any secure setting.
            /// </summary>
            public static string GetString(Android.Content.ContentResolver resolver, string name) => name == AndroidId ? Device.AndroidId : null;
        }
    }
}
