// Stand-in for the MvvmCross File plugin (a folder of the device) and the PictureChooser interface, written from the app's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Plugins.File
{
    public interface IMvxFileStore
    {
        bool Exists(string path);
        string NativePath(string path);
    }

    public interface IMvxFileStoreAsync
    {
        Task WriteFileAsync(string path, IEnumerable<byte> contents);
    }

    /// <summary>Paths are relative to the root folder, which is created if missing.</summary>
    public class MvxFileStore : IMvxFileStore, IMvxFileStoreAsync
    {
        private readonly string _root;

        public MvxFileStore(string root)
        {
            _root = root;
            Directory.CreateDirectory(root);
        }

        public string NativePath(string path) => Path.Combine(_root, path);

        public bool Exists(string path) => System.IO.File.Exists(NativePath(path));

        public Task WriteFileAsync(string path, IEnumerable<byte> contents)
        {
            var fullPath = NativePath(path);
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
            return System.IO.File.WriteAllBytesAsync(fullPath, contents as byte[] ?? contents.ToArray());
        }
    }

    /// <summary>Registers one store over the device's personal folder as both file store interfaces.</summary>
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
            var store = new MvxFileStore(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));
            Mvx.RegisterSingleton<IMvxFileStore>(store);
            Mvx.RegisterSingleton<IMvxFileStoreAsync>(store);
        }
    }
}

namespace MvvmCross.Plugins.PictureChooser
{
    /// <summary>Answers with a JPEG stream (longest side at most maxPixelDimension), or calls assumeCancelled.</summary>
    public interface IMvxPictureChooserTask
    {
        void ChoosePictureFromLibrary(int maxPixelDimension, int percentQuality, Action<Stream> pictureAvailable, Action assumeCancelled);
        void TakePicture(int maxPixelDimension, int percentQuality, Action<Stream> pictureAvailable, Action assumeCancelled);
    }
}
