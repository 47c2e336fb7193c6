// Stands in for XLabs.Platform (namespace XLabs.Platform.Services.Media), which no registry serves: the
// camera. The desktop has none, so DesktopMediaPicker "takes" a photo by copying the image file named by
// the setting VELNENIX_CAMERA to a new file in the app's data folder (VELNENIX_DATA), as a camera writes
// a new file, and returns it. No file set, or none at that path, is an exception the caller sees.
using System;
using System.IO;
using System.Threading.Tasks;

namespace XLabs.Platform.Services.Media
{
    public enum CameraDevice
    {
        Rear,
        Front
    }

    public class MediaStorageOptions
    {
        /// <summary>JPEG quality 0..100; null keeps the device's default.</summary>
        public int? PercentQuality { get; set; }
        /// <summary>Longest side in pixels; null keeps the captured size.</summary>
        public int? MaxPixelDimension { get; set; }
    }

    public class CameraMediaStorageOptions : MediaStorageOptions
    {
        public CameraDevice DefaultCamera { get; set; }
    }

    public static class MediaExtensions
    {
        /// <summary>Throws when the options cannot be honoured, before any capture starts.</summary>
        public static void VerifyOptions(this MediaStorageOptions self)
        {
            if (self == null) throw new ArgumentNullException("options");
            if (self.PercentQuality.HasValue && (self.PercentQuality < 0 || self.PercentQuality > 100))
                throw new ArgumentOutOfRangeException("options", "PercentQuality must be between 0 and 100");
            if (self.MaxPixelDimension.HasValue && self.MaxPixelDimension <= 0)
                throw new ArgumentOutOfRangeException("options", "MaxPixelDimension must be positive");
        }
    }

    public sealed class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path ?? throw new ArgumentNullException(nameof(path));
        }

        /// <summary>The file the camera wrote.</summary>
        public string Path { get; }

        /// <summary>A new stream over the photo's bytes on each read; it holds no handle on the file, so the file can be deleted.</summary>
        public Stream Source => new MemoryStream(File.ReadAllBytes(Path), false);
    }

    public interface IMediaPicker
    {
        Task<MediaFile> TakePhotoAsync(CameraMediaStorageOptions options);
    }

    public class DesktopMediaPicker : IMediaPicker
    {
        public const string CameraSetting = "VELNENIX_CAMERA";

        public Task<MediaFile> TakePhotoAsync(CameraMediaStorageOptions options)
        {
            try
            {
                options.VerifyOptions();
                var source = Environment.GetEnvironmentVariable(CameraSetting);
                if (string.IsNullOrWhiteSpace(source))
                    throw new InvalidOperationException("No camera: the setting " + CameraSetting + " names no image file");
                if (!File.Exists(source))
                    throw new FileNotFoundException("No camera: the image file named by " + CameraSetting + " does not exist", source);

                var extension = System.IO.Path.GetExtension(source);
                if (string.IsNullOrEmpty(extension)) extension = ".jpg";
                var target = System.IO.Path.Combine(Headless.DataFolder.Path,
                    "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + Guid.NewGuid().ToString("N").Substring(0, 8) + extension);
                File.Copy(source, target);
                return Task.FromResult(new MediaFile(target));
            }
            catch (Exception e)
            {
                return Task.FromException<MediaFile>(e);
            }
        }
    }
}
