// Stands in for the phone heads' platform implementations of the app's DependencyService interfaces
// (IRegisterUser, IVersionNumber, ISaveLoad, IResizeImage, IDialCall, Interfaces.IPushNotification),
// done for the desktop: registration by HTTP form post, files in the data folder (VELNENIX_DATA),
// images with SkiaSharp, the dialer as an opened tel: URI, a per-install push token, and the tapped
// notifications the phone heads handed to the app.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using SkiaSharp;
using Xamarin.Forms;

namespace VELNENIX.Desktop
{
    /// <summary>Posts the registration form to the web service and returns its reply.</summary>
    public class FormRegisterUser : IRegisterUser
    {
        static readonly HttpClient Client = new HttpClient();

        public string RegisterUser(string parms_str)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, Keys.WebServiceHost + "/account/Register")
            {
                Content = new StringContent(parms_str, Encoding.UTF8, "application/x-www-form-urlencoded")
            };
            using (var response = Client.Send(request))
            using (var reader = new StreamReader(response.Content.ReadAsStream()))
                return reader.ReadToEnd();
        }
    }

    public class VersionNumber : IVersionNumber
    {
        public string GetVersionNumber() => typeof(App).Assembly.GetName().Version.ToString();
    }

    /// <summary>Text files in the app's data folder.</summary>
    public class SaveLoad : ISaveLoad
    {
        static string PathOf(string filename) => Path.Combine(Headless.DataFolder.Path, filename);

        public Task SaveTextAsync(string filename, string text) => File.WriteAllTextAsync(PathOf(filename), text);

        public Task<string> LoadTextAsync(string filename) => File.ReadAllTextAsync(PathOf(filename));

        public bool FileExists(string filename) => File.Exists(PathOf(filename));

        public void DeleteFile(string filePath)
        {
            if (File.Exists(filePath))
                File.Delete(filePath);
        }
    }

    public class SkiaResizeImage : IResizeImage
    {
        /// <summary>The image scaled to exactly width x height, as a JPEG.</summary>
        public byte[] ResizeImage(byte[] imageData, float width, float height)
        {
            using (var original = SKBitmap.Decode(imageData) ?? throw new ArgumentException("not an image", nameof(imageData)))
            using (var resized = original.Resize(new SKImageInfo((int)width, (int)height), new SKSamplingOptions(SKFilterMode.Linear)))
            using (var image = SKImage.FromBitmap(resized))
            using (var data = image.Encode(SKEncodedImageFormat.Jpeg, 100))
                return data.ToArray();
        }

        public Size GetImageDimensions(string fileName)
        {
            using (var codec = SKCodec.Create(fileName) ?? throw new ArgumentException("not an image", nameof(fileName)))
                return new Size(codec.Info.Width, codec.Info.Height);
        }
    }

    /// <summary>The device's dialer: opens the tel: URI.</summary>
    public class DialCall : IDialCall
    {
        public void Dial(string number) => Device.OpenUri(new Uri("tel:" + number));
    }

    /// <summary>The push service stand-in: one token per install, made on first use and kept in the data folder.</summary>
    public class PushNotification : Interfaces.IPushNotification
    {
        public string GetDeviceToken()
        {
            var file = Path.Combine(Headless.DataFolder.Path, "push-token.txt");
            if (!File.Exists(file))
                File.WriteAllText(file, Guid.NewGuid().ToString("N"));
            return File.ReadAllText(file).Trim();
        }

        /// <summary>
        /// A tapped notification, "ShareUs" or "ViewSite &lt;url&gt;", handed to the app as the phone heads did:
        /// signed in, Settings.ActivePage names the page (ViewSite also sets OpenSite and Website), which the
        /// App constructor reads at a start; while the app runs (<paramref name="running"/>) App.ChangeMainUI
        /// takes it. That switches iOS's tabs by ActivePage; Android's main page has no tabs, so there
        /// ChangeMainUI goes on to FetchMainUI. Signed out, nothing changes.
        /// </summary>
        public static void Tapped(string notification, bool running)
        {
            var parts = notification.Trim().Split(' ', 2);
            var page = parts[0] == "ShareUs" ? CurrentPageEnum.ShareUs : parts[0] == "ViewSite" ? CurrentPageEnum.ViewSite : CurrentPageEnum.Undefined;
            if (page == CurrentPageEnum.Undefined)
            {
                Headless.Output.Line("[?] notify " + notification + ": no such notification");
                return;
            }
            if (!AccountService.Instance.ReadyToSignIn)
                return;
            if (page == CurrentPageEnum.ViewSite)
            {
                Settings.OpenSite = true;
                Settings.Website = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            }
            Settings.ActivePage = page;
            if (running)
                App.ChangeMainUI(page);
        }
    }
}
