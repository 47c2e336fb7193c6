// The rules under the order jobs, through the app's own classes in this process: the review checks
// (ReviewViewModel.IsValid), which actions an order shows as required, optional and completed (and its
// dots), and the upload request built from the photos taken.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ElmeVik.ApiService;
using Xamarin.Forms;
using XLabs.Ioc;
using XLabs.Platform.Device;
using Xunit;

namespace VELNENIX.Tests
{
    [Collection(InProcess.Collection)]
    public class OrderRuleTests
    {
        public OrderRuleTests() => InProcess.Init();

        [Fact]
        public void A_review_shows_the_message_of_its_first_failing_check_and_allows_up_to_101_words()
        {
            // DisplayName is cleared explicitly, so the display-name check can only be met by the
            // assignment further down.
            var review = new ReviewViewModel(103) { DisplayName = null };
            // IsValid is non-public, so it is reached by reflection; it returns the message of the
            // first failing check, or an empty string once every check passes.
            var isValid = typeof(ReviewViewModel).GetMethod("IsValid", BindingFlags.Instance | BindingFlags.NonPublic);
            string Check() => (string)isValid.Invoke(review, null);

            // Each step fills in only the field the last message named, which pins the order of
            // the checks: booking, customer service, service, value, problem description, display
            // name, title, description.
            Assert.Equal("Blank Booking Process Rating", Check());
            review.RateBookingProcess = 4;
            Assert.Equal("Blank Customer Service Rating", Check());
            review.RateCustomerServiceStaff = 5;
            Assert.Equal("Blank Service Rating", Check());
            review.RateService = 3;
            Assert.Equal("Blank Value for Money Rating", Check());
            review.RateValue = 1;
            // Setting HadProblem switches on the problem-description check that comes next.
            review.HadProblem = true;
            Assert.Equal("Blank Problem Description", Check());
            review.ProblemDescription = "Torn strap";
            Assert.Equal("Blank Display Name", Check());
            review.DisplayName = "Jane";
            Assert.Equal("Blank Title", Check());
            review.Title = "Early and safe";
            Assert.Equal("Blank Description", Check());
            // Here 101 words padded with a space at each end give an empty message, so the outer
            // spaces add no words.
            review.Description = " " + string.Join(" ", Enumerable.Repeat("word", 101)) + " ";
            Assert.Equal("", Check());
            // Appending "more" to the trailing space makes a 102nd word, which fails with the
            // length message.
            review.Description += "more";
            Assert.Equal("Description must be 100 words or less", Check());
        }

        /// <summary>The order's page as built for the screen: label, button and dot lines in order.</summary>
        static async Task<string> DetailPage(JourneyDetail order, int number, int count)
        {
            // HomeDetailPage needs an IDevice from the XLabs resolver; a DesktopDevice is
            // registered only when none is, so later calls in this process reuse the first one.
            if (Resolver.Resolve<IDevice>() == null)
                Resolver.Register<IDevice>(new DesktopDevice());
            var page = new HomeDetailPage(order, number, count);
            // SetupUserInterface is non-public and returns a Task, so it is invoked by reflection
            // and awaited before the walk, so the walk sees every element it adds.
            await (Task)typeof(HomeDetailPage).GetMethod("SetupUserInterface", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, null);
            var lines = new List<string>();
            // Depth-first over logical children in their order, so the lines follow the page's
            // layout; containers add nothing themselves and show only through their children.
            void Walk(Element e)
            {
                switch (e)
                {
                    case Label label: lines.Add("label: " + label.Text); break;
                    case Button button: lines.Add("button: " + button.Text); break;
                    // Only images whose file ends in Circle.png are kept, so other images never
                    // appear as dots.
                    case Image image when image.Source is FileImageSource file && file.File.EndsWith("Circle.png"): lines.Add("dot: " + file.File); break;
                }
                foreach (var child in ((IElementController)e).LogicalChildren)
                    Walk(child);
            }
            Walk(page.Content);
            return string.Join("\n", lines);
        }

        /// <summary>
        /// The action type is stored as the enum's int value, and the extra info defaults to an
        /// empty string.
        /// </summary>
        static JourneyAction Action(JourneyActionType type, bool mandatory, string info = "") =>
            new JourneyAction { ActionType = (int)type, IsMandatory = mandatory, AdditionalInfo = info };

        /// <summary>
        /// Route, status, journey id and bag count are fixed, so only the reference, the review
        /// flag and the two action lists change between cases; ContactNumbers is an empty list, not
        /// null.
        /// </summary>
        static JourneyDetail Order(string reference, bool requestReview, JourneyAction[] actions, JourneyAction[] completed) => new JourneyDetail
        {
            OrderReference = reference, JourneyId = 7, StatusName = "In Transit", NumberOfBags = 1, RequestReview = requestReview,
            Origin = new AddressSummary { City = "Leeds" }, Destination = new AddressSummary { City = "Oslo" },
            Actions = actions, CompletedActions = completed, ContactNumbers = new List<ContactNumber>(),
        };

        [Fact]
        public async Task An_order_shows_one_button_per_required_and_optional_action_type_and_its_completed_types_ticked()
        {
            // This is order 2 of 3, with duplicate DocumentImageUpload and ContactUs actions among
            // the open ones and two completed document uploads with different info.
            var screen = await DetailPage(Order("EV-1", false,
                new[] { Action(JourneyActionType.PaymentRequired, true), Action(JourneyActionType.DocumentImageUpload, true, "Passport"), Action(JourneyActionType.DocumentImageUpload, true, "Visa"), Action(JourneyActionType.GoToWebsite, false), Action(JourneyActionType.ContactUs, false), Action(JourneyActionType.ContactUs, false) },
                new[] { Action(JourneyActionType.PrintLabels, true), Action(JourneyActionType.DocumentImageUpload, true, "Licence"), Action(JourneyActionType.DocumentImageUpload, true, "Visa") }), 2, 3);
            // The dots for position 2 of 3 trace as empty, filled, empty; both completed document
            // uploads show under UPLOADS as "Customs Document Image".
            HeadSteps.InOrder(screen, "label: ACTIONS REQUIRED", "button: Pay Now", "button: Upload Documents",
                "label: TRACKING", "label: OPTIONAL ACTIONS", "button: Visit Website", "button: Contact Us",
                "label: ORDER INFO", "label: UPLOADS", "label: Print Labels", "label: Customs Document Image", "label: DETAILS",
                "dot: emptyCircle.png", "dot: filledCircle.png", "dot: emptyCircle.png");
            // Actions are grouped by type and not by info: two document uploads give one button,
            // two ContactUs one button, and two completed uploads one label.
            Assert.Single(screen.Split('\n'), "button: Upload Documents");
            Assert.Single(screen.Split('\n'), "button: Contact Us");
            Assert.Single(screen.Split('\n'), "label: Customs Document Image");
            // There is one dot per order in the count, here three.
            Assert.Equal(3, screen.Split('\n').Count(l => l.StartsWith("dot: ")));

            // A bag photo among the optional actions lifts them above the tracking, under the review button.
            screen = await DetailPage(Order("EV-2", true, new[] { Action(JourneyActionType.BagImageUpload, false, "Bag-1"), Action(JourneyActionType.Share, false) }, new JourneyAction[0]), 1, 1);
            // Because RequestReview is true, the review button follows the optional actions.
            HeadSteps.InOrder(screen, "label: OPTIONAL ACTIONS", "button: Photograph Bags", "button: Share Us", "button: Review This Order",
                "label: TRACKING", "label: ORDER INFO", "label: DETAILS");
            // With no required or completed actions, neither heading appears, and a count of 1
            // shows no dots.
            Assert.DoesNotContain("ACTIONS REQUIRED", screen);
            Assert.DoesNotContain("label: UPLOADS", screen);
            Assert.Single(screen.Split('\n'), "label: OPTIONAL ACTIONS");
            Assert.DoesNotContain("dot: ", screen);
        }

        [Fact]
        public async Task An_upload_sends_the_unsent_photos_only_as_JPEG_documents_named_after_their_action()
        {
            await using var server = await Head.StartServerAsync();
            // The app's service calls are pointed at this test's server.
            Keys.WebServiceHost = server.Url;
            // The store is locked because the server reads it while serving requests; the token is
            // mapped to the test account so requests carrying it are accepted as that account.
            lock (server.Store)
                server.Store.Tokens["upload-token"] = server.Store.FindByEmail(HeadSteps.Jane);
            // This sets the token on the shared AccountService.Instance, which is one reason these
            // tests run in the InProcess collection.
            AccountService.Instance.AuthenticationToken = "upload-token";
            // One upload is already marked Uploaded and one is not, so only the second should be
            // sent.
            var photos = new PhotoSelectViewModel(new JourneyDetail { JourneyId = 101 })
            {
                Uploads = new List<Upload>
                {
                    new Upload { ID = "img_Visa", ImageBase64 = "dmlzYQ==", Uploaded = true },
                    new Upload { ID = "img_Passport", ImageBase64 = "cGFzc3BvcnQ=", Uploaded = false },
                },
            };
            // InProcess.Shown returns the messages the app displayed while the callback ran, in
            // order.
            var shown = await InProcess.Shown(async () =>
            {
                Assert.True(await photos.ExecuteUploadDocumentsCommand());
                var sent = HeadSteps.Read(server, a => a.Uploads.Single());
                Assert.Equal(101, sent.JourneyId);
                var document = Assert.Single(sent.Documents);
                // The document name is the upload ID without its img_ prefix, and the image is
                // sent as the stored base64 text.
                Assert.Equal(("Passport", "cGFzc3BvcnQ=", FileFormatType.JPEG), (document.DocumentName, document.Image, document.ImageFormat));

                photos.Uploads.ForEach(u => u.Uploaded = true);
                // Once every photo is marked uploaded, the command returns false and shows an
                // error instead of sending.
                Assert.False(await photos.ExecuteUploadDocumentsCommand());
            });
            Assert.Equal(new[] { "[loading] Uploading Photos", "[loading done]", "[success] Upload Photos Succeeded", "[error] No Photos to Upload" }, shown);
            // Across both calls only one upload request reached the server.
            Assert.Single(HeadSteps.Read(server, a => a.Uploads.ToList()));
        }
    }
}
