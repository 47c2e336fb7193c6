// Part of the headless platform stand-in: stands in for the Xamarin.Forms platform backends
// (Xamarin.Forms.Platform.Android / .iOS, whose Forms.Init filled Device.PlatformServices and Device.Info).
// No phone here: the platform reported is the setting VELNENIX_PLATFORM (Android by default, or iOS),
// work for the UI thread goes to MainThread, timers and the 16 ms animation ticker post to it, and an
// opened URI (browser, tel:, mailto:) is printed as "[open] <uri>".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Headless
{
    public static class Platform
    {
        /// <summary>Device.RuntimePlatform: VELNENIX_PLATFORM, "Android" (default) or "iOS".</summary>
        public static string Name { get; private set; }

        /// <summary>Sets Xamarin.Forms going without a phone: call once, before any page or the App is made.</summary>
        public static void Init()
        {
            var setting = Environment.GetEnvironmentVariable("VELNENIX_PLATFORM");
            Name = string.Equals(setting, "iOS", StringComparison.OrdinalIgnoreCase) ? Device.iOS : Device.Android;
            Device.PlatformServices = new Services(Name);
            Device.Info = new Info();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new string[0]);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
        }

        sealed class Services : IPlatformServices
        {
            public Services(string platform) => RuntimePlatform = platform;

            public string RuntimePlatform { get; }
            public bool IsInvokeRequired => !MainThread.IsMain;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => MainThread.Post(action);

            // Running timers are kept here: an unreferenced System.Threading.Timer may be collected.
            readonly HashSet<Timer> timers = new HashSet<Timer>();

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => MainThread.Post(() =>
                {
                    if (callback())
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else
                        lock (timers) { timers.Remove(timer); timer.Dispose(); }
                }), null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
                lock (timers) timers.Add(timer);
                timer.Change(interval, Timeout.InfiniteTimeSpan);
            }

            public Ticker CreateTicker() => new FrameTicker();

            public void OpenUriAction(Uri uri) => Output.Line("[open] " + uri.OriginalString);

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                    return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Header: return 14;
                    default: return 16;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            // Nothing is drawn, so nothing has a native size.
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

            // Only renderers load remote images or use isolated storage, and there are none.
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
                throw new NotSupportedException("the headless platform loads no remote images");

            public IIsolatedStorageFile GetUserStoreForApplication() =>
                throw new NotSupportedException("the headless platform has no isolated storage");

            public void QuitApplication() => MainThread.Quit();
        }

        /// <summary>A phone-sized screen: 1080 x 1920 pixels at scale 3.</summary>
        sealed class Info : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        /// <summary>Sends animation frames every 16 ms on the main thread while animations run.</summary>
        sealed class FrameTicker : Ticker
        {
            Timer timer;
            int pending;

            protected override void EnableTimer()
            {
                timer = new Timer(_ =>
                {
                    if (Interlocked.Exchange(ref pending, 1) == 0)
                        MainThread.PostTick(() => { pending = 0; SendSignals(); });
                }, null, 16, 16);
            }

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }

        sealed class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }
}
