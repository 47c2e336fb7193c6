// Reviews: review an order from My Bags (cancel, a check, submit) and
// share the submitted review on Facebook or Twitter for the ReviewShare bonus.
using System.Linq;
using System.Threading.Tasks;
using ElmeVik.ApiService;
using Xunit;

namespace VELNENIX.Tests
{
    /// <summary>
    /// There is no collection attribute here, since each test starts its own server and head.
    /// </summary>
    public class ReviewTests
    {
        /// <summary>Signs in and opens the review page of the delivered order EV-100103 from My Bags.</summary>
        static async Task<Head> OpenReview(ElmeVikApi.Server server, string platform)
        {
            var head = await HeadSteps.SignIn(server, platform);
            // My Bags is addressed differently per platform; on iOS a plain "tab 2" is the Send a
            // Bag tab, as ShellTests shows.
            head.Send(platform == "iOS" ? "tab 0.2" : "tab 2");
            // Waiting for the review button makes sure the order has loaded before the tap.
            await head.WaitForScreen("button: Review This Order");
            head.Send("tap Review This Order");
            await head.WaitForScreen("button: Submit");
            return head;
        }

        [Fact]
        public async Task A_review_from_My_Bags_can_be_cancelled_is_checked_and_is_stored_on_the_server()
        {
            await using var server = await Head.StartServerAsync();
            await using var head = await OpenReview(server, "Android");
            head.Send("tap Cancel");                           // My Bags again, reloaded on this order
            // ScreenAfter waits for the loading message and then for the button, so the screen
            // checked is the reloaded one.
            var screen = await head.ScreenAfter("[loading] Loading Tracking", "button: Review This Order");
            Assert.Contains("tab 2: EV-100103 (current)", screen);

            head.Send("tap Review This Order");
            screen = await head.WaitForScreen("button: Submit");
            // The page opens with preset rating images (value_5, the others _1) and the display
            // name already filled from the account.
            HeadSteps.InOrder(screen, "page: NavigationPage > RateUsPage", "link: Cancel", "image: service_1", "image: booking_1",
                "image: customer_1", "image: value_5", "link: My bags were delivered on time",
                "link: I'd recommend this service to a friend", "link: I had a problem", "entry displayNameEntry: Jane", "button: Submit");
            Assert.DoesNotContain("problemDescriptionEditor", screen);
            head.Send("tap Submit");
            // Submitting with no rating chosen shows the first check's message and stays on the
            // page.
            await head.WaitFor("[error] Blank Booking Process Rating");

            // Rating taps name the image to choose, giving booking 4, customer 5, service 3 and
            // value 4.
            head.Send("tap booking_4", "tap customer_5", "tap service_3", "tap value_4", "tap My bags were delivered on time", "tap I had a problem");
            await head.WaitForScreen("editor problemDescriptionEditor:");
            head.Send("type problemDescriptionEditor The strap was torn", "type displayNameEntry Jane T",
                      "type titleEntry Early and safe", "type descriptionEditor Bags arrived in Paris before me.", "tap Submit");
            await head.WaitFor("[success] Review Submitted");
            screen = await head.WaitForScreen("label: REVIEW SUBMITTED");
            HeadSteps.InOrder(screen, "label: REVIEW SUBMITTED", "link: Share us now on facebook to earn", "link: 100",
                "link: Share us now on twitter to earn", "link: 100");

            // Read runs against the server's data; after submission the server has cleared
            // RequestReview on journey 103.
            var review = HeadSteps.Read(server, a =>
            {
                Assert.False(a.CurrentJourneys.Single(j => j.JourneyId == 103).RequestReview);
                return a.Reviews.Single();
            });
            // RecommendUs is false because that link was never tapped, while DeliveredOnTime and
            // HadProblem come from the taps.
            Assert.Equal((103, "Jane T", 4, 5, 3, 4, true, true, "The strap was torn", false, "Early and safe", "Bags arrived in Paris before me."),
                (review.JourneyId, review.DisplayName, review.RateBookingProcess, review.RateCustomerServicesStaff, review.RateService,
                 review.RateValue, review.DeliveredOnTime, review.HadProblem, review.ProblemDescription, review.RecommendUs,
                 review.Title, review.Description));
        }

        [Theory]
        [InlineData("iOS", "facebook", "Facebook", "Share", "[facebook] post me/feed: message=My Parcelwise (https://www.facebook.com/parcelwise/) Review: Bags arrived in Paris before me. Overall rating: 4/5")]
        [InlineData("Android", "twitter", "Twitter", "Tweet", "[twitter] tweet: My parcelwise Review: Bags arrived in Paris before me. Rating: 4/5")]
        public async Task A_submitted_review_shared_earns_the_ReviewShare_bonus(string platform, string network, string signIn, string share, string post)
        {
            await using var server = await Head.StartServerAsync();
            await using var head = await OpenReview(server, platform);
            // This is the smallest valid review: four ratings, title and description, with the
            // display name already filled and no problem reported.
            head.Send("tap booking_4", "tap customer_5", "tap service_3", "tap value_4",
                      "type titleEntry Early and safe", "type descriptionEditor Bags arrived in Paris before me.", "tap Submit");
            await head.WaitForScreen("label: REVIEW SUBMITTED");

            // The share link first signs in to the network and only then shows its share button.
            head.Send("tap Share us now on " + network + " to earn");
            await head.WaitFor("[sign-in] " + signIn);
            await head.WaitForScreen("button: " + share);
            head.Send("tap " + share);
            // The post carries the review description and a 4/5 rating, worded differently for
            // each network.
            await head.WaitFor(post);
            await head.WaitFor("[success] Bonus Applied");
            await head.WaitForScreen("NavigationPage > HomePage > HomeDetailPage");      // the review page closed
            // The bonus is counted only when the server has recorded ReviewShare for the account.
            Assert.Contains(BonusType.ReviewShare, HeadSteps.Read(server, a => a.AppliedBonuses.ToList()));
        }
    }
}
