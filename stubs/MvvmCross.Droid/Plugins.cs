// Stand-in for the Android-only plugins and libraries the app names (picture chooser, visibility, permissions, current activity, crash reports, SQLCipher).
using System;
using System.IO;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using MvvmCross.Binding;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.Plugins;
using SkiaSharp;
using SQLite.Net.Interop;

namespace MvvmCross.Plugins.PictureChooser
{
    /// <summary>Registers the phone's picture chooser.</summary>
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded() => Mvx.RegisterSingleton<IMvxPictureChooserTask>(new MvxPictureChooserTask());
    }

    /// <summary>
    /// The gallery and the camera both answer, later on the UI thread, with the picture the phone was given
    /// (NextPicturePath, used once) as a JPEG whose longest side is at most maxPixelDimension; with none given the user cancelled.
    /// </summary>
    public class MvxPictureChooserTask : IMvxPictureChooserTask
    {
        private static string _nextPicturePath;

        /// <summary>Harness: the file the next gallery or camera request answers with.</summary>
        public static string NextPicturePath
        {
            get => _nextPicturePath;
            set => _nextPicturePath = value;
        }

        public void ChoosePictureFromLibrary(int maxPixelDimension, int percentQuality, Action<Stream> pictureAvailable, Action assumeCancelled)
            => Answer(maxPixelDimension, percentQuality, pictureAvailable, assumeCancelled);

        public void TakePicture(int maxPixelDimension, int percentQuality, Action<Stream> pictureAvailable, Action assumeCancelled)
            => Answer(maxPixelDimension, percentQuality, pictureAvailable, assumeCancelled);

        private static void Answer(int maxPixelDimension, int percentQuality, Action<Stream> pictureAvailable, Action assumeCancelled)
        {
            var path = Interlocked.Exchange(ref _nextPicturePath, null);
            new Handler(Looper.MainLooper).Post(() =>
            {
                var bytes = path == null ? null : System.IO.File.ReadAllBytes(path);
                var picture = bytes == null ? null : BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
                if (picture == null)
                {
                    assumeCancelled?.Invoke();
                    return;
                }
                var scale = Math.Min(1.0, maxPixelDimension / (double)Math.Max(picture.Width, picture.Height));
                var size = new SKImageInfo(Math.Max(1, (int)(picture.Width * scale)), Math.Max(1, (int)(picture.Height * scale)));
                using (var stream = new MemoryStream())
                {
                    new Bitmap(picture.SKBitmap.Resize(size, new SKSamplingOptions(SKFilterMode.Linear))).Compress(Bitmap.CompressFormat.Jpeg, percentQuality, stream);
                    stream.Position = 0;
                    pictureAvailable(stream);
                }
            });
        }
    }
}

namespace MvvmCross.Plugins.Visibility
{
    /// <summary>Registers the converters "Visibility" (a true, non-empty value shows the view) and "InvertedVisibility".</summary>
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
            MvxValueConverters.Register("Visibility", new VisibilityConverter(false));
            MvxValueConverters.Register("InvertedVisibility", new VisibilityConverter(true));
        }

        private sealed class VisibilityConverter : IMvxValueConverter
        {
            private readonly bool _inverted;

            public VisibilityConverter(bool inverted)
            {
                _inverted = inverted;
            }

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                var shown = value is bool flag ? flag : value != null && !"".Equals(value) && !0.Equals(value);
                return shown != _inverted ? ViewStates.Visible : ViewStates.Gone;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
                => throw new NotSupportedException();
        }
    }
}

namespace Plugin.Permissions
{
    /// <summary>The phone grants every permission, so no request is ever left waiting for a result.</summary>
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();

        private sealed class CurrentActivityImplementation : ICurrentActivity
        {
            public Activity Activity { get; set; }
        }
    }
}

namespace HockeyApp.Android
{
    /// <summary>Crash reports are not sent from the phone.</summary>
    public static class CrashManager
    {
        public static void Register(Context context, string appId)
        {
        }
    }
}

namespace SQLite.Net.Platform.SQLCipher.XamarinAndroid
{
    /// <summary>The connection opens the path it is given; encryption with the password is the platform's and is not rebuilt.</summary>
    public class SQLitePlatformAndroid : ISQLitePlatform
    {
        public SQLitePlatformAndroid(string password)
        {
        }
    }
}
