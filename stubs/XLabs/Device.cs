// Stands in for XLabs.Platform (namespace XLabs.Platform.Device), which no registry serves: the device
// and display the pages read, and the desktop's own device, a phone-sized display (1080 x 1920 pixels
// at scale 3, that is 360 x 640 layout units) with the camera stand-in as its media picker.
using System;
using XLabs.Platform.Services.Media;

namespace XLabs.Platform.Device
{
    public interface IDisplay
    {
        /// <summary>Width in pixels.</summary>
        int Width { get; }
        /// <summary>Height in pixels.</summary>
        int Height { get; }
        /// <summary>Pixels per layout unit.</summary>
        double Scale { get; }
    }

    public interface IDevice
    {
        IDisplay Display { get; }
        string HardwareVersion { get; }
        IMediaPicker MediaPicker { get; }
    }

    public class DesktopDisplay : IDisplay
    {
        public DesktopDisplay(int width = 1080, int height = 1920, double scale = 3)
        {
            if (width <= 0 || height <= 0 || scale <= 0)
                throw new ArgumentOutOfRangeException(nameof(scale), "width, height and scale must be positive");
            Width = width;
            Height = height;
            Scale = scale;
        }

        public int Width { get; }
        public int Height { get; }
        public double Scale { get; }
    }

    public class DesktopDevice : IDevice
    {
        public const string DefaultHardwareVersion = "Headless desktop";

        public DesktopDevice(IDisplay display = null, IMediaPicker mediaPicker = null, string hardwareVersion = DefaultHardwareVersion)
        {
            Display = display ?? new DesktopDisplay();
            MediaPicker = mediaPicker ?? new DesktopMediaPicker();
            HardwareVersion = hardwareVersion ?? DefaultHardwareVersion;
        }

        public IDisplay Display { get; }
        public string HardwareVersion { get; }
        public IMediaPicker MediaPicker { get; }
    }
}
