// Order history: past orders with route, reference and delivered date or status,
// "Rate this order" where the server asks for a review; rating one pushes the review page, which
// closes itself again (also after an earlier order action set HomePopUpShown).
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ElmeVik.ApiService;
using Xunit;

namespace VELNENIX.Tests
{
    public class OrderHistoryTests
    {
        [Fact]
        public async Task Order_history_lists_the_past_orders_with_Rate_this_order_where_a_review_is_asked()
        {
            await using var server = await Head.StartServerAsync();
            await using var head = await HeadSteps.SignIn(server, "Android");
            head.Send("tap Order History");                                        // the side-menu entry
            var screen = await head.WaitForScreen("label: LONDON to BARCELONA");
            // Each past order shows its route and reference, then either a delivered date or, for
            // the cancelled one, a status; the review button follows only the first order.
            HeadSteps.InOrder(screen, "page: MasterDetail > NavigationPage > OrderHistoryPage",
                "label: LONDON to BARCELONA", "label: Order ref:", "label: EV-100090", "label: Delivered On:", "button: Rate this order",
                "label: LONDON to EDINBURGH", "label: Order ref:", "label: EV-100091", "label: Delivered On:",
                "label: LONDON to ROME", "label: Order ref:", "label: EV-100092", "label: Status:", "label: CANCELLED");
            // Exactly one match shows that the other two orders have no review button.
            Assert.Single(Regex.Matches(screen, "Rate this order"));
        }

        [Fact]
        public async Task Rating_a_past_order_pushes_the_review_page_which_closes_after_submit_also_after_an_order_action()
        {
            await using var server = await Head.StartServerAsync();
            HeadSteps.Read(server, a => { a.AppliedBonuses.Add(BonusType.ReviewShare); return 0; });   // no share offer: closes at once
            await using var head = await HeadSteps.SignIn(server, "iOS");
            head.Send("tap Pay Now");                                               // sets HomePopUpShown
            await head.WaitForScreen("web: https://pay.elmevik.example/invoice/INV-100101");
            head.Send("back");
            // Waiting for Pay Now confirms the app is back on My Bags before it switches tabs.
            await head.WaitForScreen("button: Pay Now");

            head.Send("tab 4");
            await head.WaitForScreen("button: Order History");
            head.Send("tap Order History");
            await head.WaitForScreen("button: Rate this order");
            head.Send("tap Rate this order");
            var screen = await head.WaitForScreen("button: Submit");
            Assert.Contains("page: TabbedPage > NavigationPage > RateUsPage", screen);  // pushed, not modal
            Assert.DoesNotContain("link: Cancel", screen);

            // Each rating is given by tapping a control named category_value, here 5 for all four,
            // before the title and description are typed and the form is submitted.
            head.Send("tap booking_5", "tap customer_5", "tap service_5", "tap value_5",
                      "type titleEntry Barcelona trip", "type descriptionEditor All three bags on time.", "tap Submit");
            await head.WaitFor("[success] Review Submitted");
            // A successful submit returns to the order history page, with no unhandled exception
            // along the way.
            await head.WaitForScreen("page: TabbedPage > NavigationPage > OrderHistoryPage");
            Assert.DoesNotContain("[unhandled]", head.Output);
            // Submitting clears RequestReview on order 90 and stores exactly one review, for that
            // order.
            Assert.False(HeadSteps.Read(server, a => a.PastJourneys.Single(j => j.JourneyId == 90).RequestReview));
            Assert.Equal(90, HeadSteps.Read(server, a => a.Reviews.Single().JourneyId));
        }
    }
}
