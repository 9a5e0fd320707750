// Stand-in for the Plugin.Media package (the device's camera and gallery): taking or picking a
// photo returns the image file the host was given, or null like a cancelled picker.
using System.IO;
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Small, Medium, Large, Full, Custom, MaxWidthHeight }

    public enum CameraDevice { Rear, Front }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int CustomPhotoSize { get; set; }
        public bool SaveMetaData { get; set; }
        public bool RotateImage { get; set; }
    }

    public class StoreCameraMediaOptions : PickMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public CameraDevice DefaultCamera { get; set; }
        public bool AllowCropping { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path) => Path = path;
        public string Path { get; }
        public Stream GetStream() => File.OpenRead(Path);
    }
}

namespace Plugin.Media
{
    using Plugin.Media.Abstractions;

    public class Media
    {
        /// <summary>The image file the host was given (its "photo PATH" command); taken once.</summary>
        public string NextPhotoPath { get; set; }

        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => true;

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(Take());

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Task.FromResult(Take());

        MediaFile Take()
        {
            var path = NextPhotoPath;
            NextPhotoPath = null;
            return string.IsNullOrEmpty(path) || !File.Exists(path) ? null : new MediaFile(path);
        }
    }

    public static class CrossMedia
    {
        public static Media Current { get; } = new Media();
    }
}
