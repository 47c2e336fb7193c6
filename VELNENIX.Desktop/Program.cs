// The start: what the phone heads (VELNENIX.Droid / VELNENIX.iOS) did, on the headless platform
// stand-in. It sets up the platform, the web host, the platform implementations the app calls through
// DependencyService and XLabs' Resolver, runs Setup.Init, hands on a notification the app was started
// from (VELNENIX_NOTIFICATION), loads App.Instance, gives it the device's push token, starts it and runs
// the text screen until `quit` or the end of the input; `notify` there is a notification tapped meanwhile.
using System;
using Xamarin.Forms;
using XLabs.Ioc;
using XLabs.Platform.Device;
using XLabs.Platform.Services.Media;

namespace VELNENIX.Desktop
{
    public static class Program
    {
        public static int Main()
        {
            Headless.Platform.Init();
            var api = Environment.GetEnvironmentVariable("VELNENIX_API");
            Keys.WebServiceHost = string.IsNullOrWhiteSpace(api) ? "http://127.0.0.1:5080" : api.TrimEnd('/');

            DependencyService.Register<IRegisterUser, FormRegisterUser>();
            DependencyService.Register<IVersionNumber, VersionNumber>();
            DependencyService.Register<ISaveLoad, SaveLoad>();
            DependencyService.Register<IResizeImage, SkiaResizeImage>();
            DependencyService.Register<IDialCall, DialCall>();
            DependencyService.Register<IAccount, CredentialStore>();
            DependencyService.Register<Interfaces.IPushNotification, PushNotification>();

            var device = new DesktopDevice();
            Resolver.Register<IDevice>(device);
            Resolver.Register<IMediaPicker>(device.MediaPicker);

            Headless.Screen.Run(async () =>
            {
                // The push service hands the app this install's token; sign-in and sign-up send it.
                var token = DependencyService.Get<Interfaces.IPushNotification>().GetDeviceToken();
                await Setup.Init();
                var notification = Environment.GetEnvironmentVariable("VELNENIX_NOTIFICATION");
                if (!string.IsNullOrWhiteSpace(notification))
                    PushNotification.Tapped(notification, false);
                var app = App.Instance;
                app.SaveDeviceToken(token);
                SocialSignIn.Watch(app);
                app.SendStart();
            }, notification => PushNotification.Tapped(notification, true));
            return 0;
        }
    }
}
