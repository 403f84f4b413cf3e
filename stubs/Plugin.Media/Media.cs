// Stand-in for Plugin.Media (not served by NuGet): the camera saves the picture it is pointed at where asked.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static MediaImplementation Current { get; } = new MediaImplementation();
    }

    public class MediaImplementation
    {
        /// <summary>The picture the camera takes next (the device's `photo <path>`); without one the user cancels.</summary>
        public static string NextPhoto { get; set; }

        /// <summary>
        /// Fixed true in this stub, while Plugin.Media checks whether the device has a camera.
        /// </summary>
        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;

        public Task<bool> Initialize() => Task.FromResult(true);

        /// <summary>
        /// No camera screen opens here, unlike Plugin.Media; NextPhoto is copied instead.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            var photo = NextPhoto;
            NextPhoto = null;
            if (photo == null)
                return Task.FromResult<MediaFile>(null);
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), options.Directory ?? "");
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, options.Name ?? DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".jpg");
            File.Copy(photo, path, true);
            return Task.FromResult(new MediaFile(path));
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public enum CameraDevice
    {
        Front
    }

    public class StoreCameraMediaOptions
    {
        public CameraDevice DefaultCamera { get; set; }
        public string Directory { get; set; }
        public string Name { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path) => Path = path;

        public string Path { get; }
    }
}
