// An order's actions: the web actions open the in-app web page at the action's
// URL (print and documentation after "Leave App" / Continue), Share Us and Contact Us open their
// pages (tabs on iOS); and the photo uploads (documents, bags) through the camera stand-in.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElmeVik.ApiService;
using SkiaSharp;
using Xunit;

namespace VELNENIX.Tests
{
    public class OrderActionTests
    {
        /// <summary>
        /// Each row is one action: the platform, the carousel tab to swipe to first (null stays on
        /// the first order), the button, whether a Leave App alert must be confirmed, the title and
        /// page path expected on screen, and a line that shows the page has opened.
        /// </summary>
        [Theory]
        [InlineData("Android", null, "Pay Now", false, "=== Pay Now ===", "page: MasterDetail > NavigationPage > WebPage", "web: https://pay.elmevik.example/invoice/INV-100101")]
        [InlineData("Android", "tab 1", "Print Labels", true, "=== Print Labels ===", "page: MasterDetail > NavigationPage > WebPage", "web: https://labels.elmevik.example/print/EV-100102")]
        [InlineData("iOS", "tab 0.1", "Visit Website", false, "=== Visit Website ===", "page: TabbedPage > NavigationPage > WebPage", "web: https://www.elmevik.example/")]
        [InlineData("iOS", "tab 0.1", "Complete Documentation", true, "=== Complete Documentation ===", "page: TabbedPage > NavigationPage > WebPage", "web: https://docs.elmevik.example/customs/EV-100102")]
        [InlineData("Android", null, "Share Us", false, "=== Share Us ===", "page: MasterDetail > NavigationPage > ShareUsPage", "link: Share us now on facebook to earn")]
        [InlineData("iOS", null, "Share Us", false, "=== Share Us ===", "page: TabbedPage > NavigationPage > ShareUsPage", "tab 1: Share Us (current)")]
        [InlineData("Android", "tab 1", "Contact Us", false, "=== Contact Us ===", "page: MasterDetail > NavigationPage > ContactUsPage", "page: MasterDetail > NavigationPage > ContactUsPage")]
        [InlineData("iOS", "tab 0.1", "Contact Us", false, "=== Contact Us ===", "page: TabbedPage > NavigationPage > ContactUsPage", "tab 3: Contact Us (current)")]
        public async Task An_action_button_opens_its_page(string platform, string order, string button, bool leaveApp,
                                                          string title, string page, string shown)
        {
            await using var server = await Head.StartServerAsync();
            await using var head = await HeadSteps.SignIn(server, platform);
            // The second order's actions are reached by swiping first; waiting for the button
            // makes sure the tap lands on that order's page.
            if (order != null)
            {
                head.Send(order);                              // swipe to the order with that action
                await head.WaitForScreen("button: " + button);
            }
            head.Send("tap " + button);
            // Only the print and documentation rows expect the alert, and answering yes continues
            // to the web page.
            if (leaveApp)
            {
                await head.WaitFor("[alert] Leave App | You will be taken to ElmeVik.example");
                head.Send("yes");
            }
            // The marker line can be the page path itself, as in the Android Contact Us row.
            var screen = await head.WaitForScreen(shown);
            // The message names the platform and the button, so a failing row can be told apart
            // from the others.
            Assert.True(screen.Contains(page), platform + " " + button + ":\n" + screen);
            // The title line must come before the page path line on screen.
            HeadSteps.InOrder(screen, title, page);
        }

        /// <summary>A small real image for the camera stand-in (VELNENIX_CAMERA).</summary>
        static Dictionary<string, string> Camera()
        {
            // CreateTempSubdirectory gives each call its own folder, so two tests never share one
            // photo file.
            var file = Path.Combine(Directory.CreateTempSubdirectory("velnenix-camera-").FullName, "photo.png");
            // The 64 by 48 bitmap is filled with one colour and encoded as PNG; its 4:3 shape
            // matches the 800 by 600 size checked after upload.
            using (var bitmap = new SKBitmap(64, 48))
            {
                bitmap.Erase(SKColors.SteelBlue);
                using var image = SKImage.FromBitmap(bitmap);
                using var data = image.Encode(SKEncodedImageFormat.Png, 100);
                File.WriteAllBytes(file, data.ToArray());
            }
            // The returned settings put the photo's path under VELNENIX_CAMERA, and SignIn passes
            // them to the head.
            return new Dictionary<string, string> { ["VELNENIX_CAMERA"] = file };
        }

        [Fact]
        public async Task Documents_photographed_and_uploaded_complete_their_actions()
        {
            await using var server = await Head.StartServerAsync();
            // Naming the settings argument leaves the ready marker, email and password at their
            // Jane defaults.
            await using var head = await HeadSteps.SignIn(server, "Android", settings: Camera());
            head.Send("tap Upload Documents");
            var screen = await head.WaitForScreen("page: DocumentUploadPage");
            // Each document appears twice, first as a label and then as a link, before the upload
            // button.
            HeadSteps.InOrder(screen, "label: Please Photograph Your Documents", "label: Passport", "label: Visa",
                "link: Passport", "link: Visa", "button: Upload Documents");

            head.Send("tap PassportImage");                    // the row's camera: takes the photo
            // Taking a photo and then pressing Cancel must prompt; answering no keeps the page and
            // the photo already taken.
            head.Send("tap Cancel");                           // a photo not sent yet: asks first
            await head.WaitFor("[alert] Go Back | Are you sure you want leave this screen?");
            head.Send("no");
            head.Send("tap VisaImage");
            // Passport was photographed before the Cancel and Visa after it, and both go in this
            // one upload.
            head.Send("tap Upload Documents");
            await head.WaitFor("[success] Upload Photos Succeeded");
            // Back on My Bags after the upload, the document action shows under ORDER INFO instead
            // of as a button.
            screen = await head.WaitForScreen("label: Customs Document Image");  // My Bags again, reloaded
            Assert.Contains("page: MasterDetail > NavigationPage > HomePage > HomeDetailPage", screen);
            Assert.DoesNotContain("button: Upload Documents", screen);
            HeadSteps.InOrder(screen, "label: ORDER INFO", "label: Print Labels", "label: Customs Document Image");

            var upload = HeadSteps.Read(server, a =>
            {
                var order = a.CurrentJourneys.Single(j => j.JourneyId == 101);
                // The upload removes the document actions from the order's open actions and
                // records one completed action per document, named in AdditionalInfo.
                Assert.DoesNotContain(order.Actions, x => x.ActionType == (int)JourneyActionType.DocumentImageUpload);
                Assert.Equal(new[] { "Passport", "Visa" }, order.CompletedActions.Where(x => x.ActionType == (int)JourneyActionType.DocumentImageUpload).Select(x => x.AdditionalInfo).OrderBy(n => n));
                // Single fails unless exactly one upload reached the server, so both documents
                // must travel in one request.
                return a.Uploads.Single();
            });
            Assert.Equal(new[] { "Passport", "Visa" }, upload.Documents.Select(d => d.DocumentName).OrderBy(n => n));
            foreach (var document in upload.Documents)
            {
                // The camera's PNG arrives as JPEG, so the photo is re-encoded before it is sent.
                Assert.Equal(FileFormatType.JPEG, document.ImageFormat);
                using var sent = SKBitmap.Decode(System.Convert.FromBase64String(document.Image));   // resized by IResizeImage
                // The 64 by 48 photo arrives at 800 by 600, the same 4:3 shape scaled up twelve
                // and a half times, so the resize sets the size rather than only shrinking it.
                Assert.Equal((800, 600), (sent.Width, sent.Height));
            }
        }

        [Fact]
        public async Task A_completed_document_asked_for_again_is_photographed_and_uploaded_again()
        {
            await using var server = await Head.StartServerAsync();
            // Before sign-in, a completed Passport action is added on the server while Passport is
            // still asked for, so the page must offer it again.
            HeadSteps.Read(server, a =>
            {
                a.CurrentJourneys.Single(j => j.JourneyId == 101).CompletedActions
                    .Add(new JourneyAction { ActionType = (int)JourneyActionType.DocumentImageUpload, IsMandatory = true, AdditionalInfo = "Passport" });
                return 0;
            });
            await using var head = await HeadSteps.SignIn(server, "Android", settings: Camera());
            head.Send("tap Upload Documents");
            var screen = await head.WaitForScreen("page: DocumentUploadPage");
            // A document that was already completed shows as "Reupload" followed by its name,
            // while one never sent shows its name alone.
            HeadSteps.InOrder(screen, "link: Reupload Passport", "link: Visa", "button: Upload Documents");

            head.Send("tap Reupload Passport");
            head.Send("tap Upload Documents");
            await head.WaitFor("[success] Upload Photos Succeeded");
            // Only the re-photographed Passport is sent; Visa was not photographed and is left out
            // of the upload.
            Assert.Equal(new[] { "Passport" }, HeadSteps.Read(server, a => a.Uploads.Single().Documents.Select(d => d.DocumentName).ToArray()));
        }

        [Fact]
        public async Task A_bag_photographed_and_uploaded_completes_that_bag_only()
        {
            await using var server = await Head.StartServerAsync();
            await using var head = await HeadSteps.SignIn(server, "iOS", settings: Camera());
            head.Send("tap Photograph Bags");
            var screen = await head.WaitForScreen("page: PhotoUploadPage");
            // Each bag of the order gets its own link, and its camera control is named with a
            // hyphen, as in Bag-1Image.
            HeadSteps.InOrder(screen, "label: Please Photograph Your Bags", "link: Bag 1", "link: Bag 2", "button: Upload Photos");

            head.Send("tap Bag-1Image");
            head.Send("tap Upload Photos");
            await head.WaitFor("[success] Upload Photos Succeeded");
            screen = await head.WaitForScreen("label: Photograph of Bags");
            Assert.Contains("page: TabbedPage > NavigationPage > HomePage > HomeDetailPage", screen);
            Assert.Contains("button: Photograph Bags", screen);                   // Bag 2 is still open

            HeadSteps.Read(server, a =>
            {
                var order = a.CurrentJourneys.Single(j => j.JourneyId == 101);
                // Only Bag-2 is left among the open bag actions, so completing one bag leaves the
                // other untouched.
                Assert.Equal(new[] { "Bag-2" }, order.Actions.Where(x => x.ActionType == (int)JourneyActionType.BagImageUpload).Select(x => x.AdditionalInfo));
                Assert.Contains(order.CompletedActions, x => x.AdditionalInfo == "Bag-1");
                // The upload uses the bag's name, Bag-1, as its document name.
                Assert.Equal(new[] { "Bag-1" }, a.Uploads.Single().Documents.Select(d => d.DocumentName));
                return 0;
            });
        }
    }
}
