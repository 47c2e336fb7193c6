/*
 * Builds the display state for one order's detail screen from the JourneyDetail passed to the
 * constructor, and loads that order's tracking list on demand. The constructor derives the order
 * number text, the upper-cased status, the status colour, the tracking flag and an animation file
 * name from the order's StatusName, through switch lookups that all match after lower-casing.
 * FetchCurrentOrdersTrackingCommand runs ExecuteFetchCurrentOrdersTrackingCommand. That method
 * asks the shared OrderService instance to load tracking for the order's JourneyId, then takes the
 * service's TrackingItems into the bindable property. Each setter raises OnPropertyChanged with
 * its own property name so bound views refresh.
 */
using ElmeVik.ApiService;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace VELNENIX
{
    public class HomeDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// The order being shown. It is set only in the constructor, and its JourneyId is what the
        /// tracking request sends.
        /// </summary>
        private JourneyDetail currentOrder;
        private string orderNo;
        private string statusName;
        private string gifImage;
        /// <summary>
        /// Stays null until a tracking fetch succeeds, so a view bound to it has no items before
        /// then.
        /// </summary>
        private ICollection<TrackingItem> trackingItems;
        private Color statusColour;
        private bool showTracking;
        private Command fetchCurrentOrdersTrackingCommand;

        public JourneyDetail CurrentOrder
        {
            get { return currentOrder; }
            set { currentOrder = value; OnPropertyChanged("CurrentOrder"); }
        }

        public string OrderNo
        {
            get { return orderNo; }
            set { orderNo = value; OnPropertyChanged("OrderNo"); }
        }

        public string StatusName
        {
            get { return statusName; }
            set { statusName = value; OnPropertyChanged("StatusName"); }
        }

        public string GifImage
        {
            get { return gifImage; }
            set { gifImage = value; OnPropertyChanged("GifImage"); }
        }

        public ICollection<TrackingItem> TrackingItems
        {
            get { return trackingItems; }
            set { trackingItems = value; OnPropertyChanged("TrackingItems"); }
        }

        public Color StatusColour
        {
            get { return statusColour; }
            set { statusColour = value; OnPropertyChanged("StatusColour"); }
        }

        public bool ShowTracking
        {
            get { return showTracking; }
            set { showTracking = value; OnPropertyChanged("ShowTracking"); }
        }

        public Command FetchCurrentOrdersTrackingCommand
        {
            get
            {
                // The command is created on first access and cached, so every binding gets the
                // same instance.
                return fetchCurrentOrdersTrackingCommand ??
                       (fetchCurrentOrdersTrackingCommand = new Command(async () => await ExecuteFetchCurrentOrdersTrackingCommand()));
            }
        }

        /// <summary>
        /// Both detail and detail.StatusName must be non-null; otherwise the StatusName.ToUpper()
        /// call and the lookups below throw NullReferenceException.
        /// </summary>
        public HomeDetailViewModel(JourneyDetail detail)
        {
            CurrentOrder = detail;

            // Formatting with "{0}" turns OrderReference into a string whatever its type; a null
            // reference gives an empty string rather than an exception.
            OrderNo = String.Format("{0}", CurrentOrder.OrderReference);
            StatusColour = GetOrderStatusColour(CurrentOrder.StatusName);
            StatusName = CurrentOrder.StatusName.ToUpper();

            // The lookups receive the original StatusName, not the upper-cased copy, and
            // lower-case it themselves.
            ShowTracking = Tracking(CurrentOrder.StatusName);
            GifImage = GetGif(CurrentOrder.StatusName);
        }

        /// <summary>
        /// Converts a numeric action id into its label by comparing it against JourneyActionType
        /// values cast to int, so a caller can pass the raw id from the API.
        /// </summary>
        public string ActionText(int actionID)
        {
            switch (actionID)
            {
                case (int)JourneyActionType.PaymentRequired:
                    return Strings.PaymentRequired;

                case (int)JourneyActionType.Share:
                    return Strings.ShareUs;

                case (int)JourneyActionType.ContactUs:
                    return Strings.ContactUs;

                case (int)JourneyActionType.DocumentImageUpload:
                    return Strings.CustomsDocumentImage;

                case (int)JourneyActionType.BagImageUpload:
                    return Strings.BagImageUpload;

                case (int)JourneyActionType.PrintLabels:
                    return Strings.PrintLabels;

                case (int)JourneyActionType.GoToWebsite:
                    return Strings.VisitWebsite;

                case (int)JourneyActionType.DocumentationRequired:
                    return Strings.CompleteDocumentation;

                // Any id without a label, including one outside the enum, yields an empty string
                // rather than null.
                default:
                    return "";
            }
        }

        /// <summary>
        /// Picks the animation file for a status. "Out For Delivery" lower-cases to "out for
        /// delivery" and gives road.gif, while "In Transit" gives plane.gif.
        /// </summary>
        private string GetGif(string statusName)
        {
            var gifImage = string.Empty;
            // ToLower uses the current culture, and each case label is written in lower case, so
            // matching ignores case.
            switch (statusName.ToLower())
            {
                case "additional payment required":
                case "cancelled":
                case "claim in progress":
                case "escalated":
                case "investigation closed":
                case "labels ready":
                case "over allowance":
                case "payment failed":
                case "under investigation":
                case "wrong service":
                    gifImage = "pickup.gif";
                    break;

                //Delivery
                case "awaiting tracking info":
                case "failed delivery":
                case "out for delivery":
                case "partial delivery":
                    gifImage = "road.gif";
                    break;

                case "customs event":
                case "in transit":
                    gifImage = "plane.gif";
                    break;

                //Both
                case "delivered":
                case "missed collection":
                case "order confirmed":
                    gifImage = "delivered.gif";
                    break;

                // An unrecognised status, or one that differs only by spacing, falls back to
                // plane.gif, the same file used for in-transit orders.
                default:
                    gifImage = "plane.gif";
                    break;
            }

            return gifImage;
        }

        /// <summary>
        /// Maps a status to a colour from Colours. For example, "Payment Failed" gives
        /// HighButtonBackgroundColour and "Delivered" gives StandardButtonBackgroundColour.
        /// </summary>
        private Color GetOrderStatusColour(string statusName)
        {
            var colour = Colours.ElmeVikBlue;
            switch (statusName.ToLower())
            {
                //Red

                case "additional payment required":
                case "failed delivery":
                case "missed collection":
                case "payment failed":
                    colour = Colours.HighButtonBackgroundColour;
                    break;

                //Orange

                case "cancelled":
                case "awaiting tracking info":
                case "claim in progress":
                case "customs event":
                case "escalated":
                case "investigation closed":
                case "labels ready":
                case "over allowance":
                case "partial delivery":
                case "under investigation":
                case "wrong service":
                    colour = Colours.AttentionButtonBackgroundColour;
                    break;

                //Green

                case "delivered":
                case "in transit":
                case "order confirmed":
                case "out for delivery":
                    colour = Colours.StandardButtonBackgroundColour;
                    break;

                // An unknown status ends up with ElmeVikBlue, the same value the variable starts
                // with.
                default:
                    colour = Colours.ElmeVikBlue;
                    break;
            }

            return colour;
        }

        /// <summary>
        /// Every status, whether or not it is listed, reaches the final return true, so
        /// ShowTracking is true for every order.
        /// </summary>
        private bool Tracking(string statusName)
        {
            switch (statusName.ToLower())
            {
                case "additional payment required":
                case "cancelled":
                case "claim in progress":
                case "customs event":
                case "failed delivery":
                case "over allowance":
                case "payment failed":
                case "escalated":
                case "labels ready":
                case "missed collection":
                case "under investigation":
                case "wrong service":
                case "awaiting tracking info":
                case "delivered":
                case "in transit":
                case "investigation closed":
                case "order confirmed":
                case "out for delivery":
                    break;
            }

            return true;
        }

        /// <summary>
        /// Ensures the order's tracking items are loaded and then published to TrackingItems,
        /// reporting failures through DialogService.
        /// </summary>
        public async Task ExecuteFetchCurrentOrdersTrackingCommand()
        {
            // IsBusy comes from BaseViewModel. A call made while a fetch is running returns at
            // once and is not queued.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                DialogService.ShowLoading("Loading Tracking");

                var isConnected = await ConnectivityService.IsConnected();

                if (isConnected)
                {
                    // GetOrderTracking reports only success or failure. The items themselves are
                    // read from the singleton afterwards.
                    var result = await OrderService.Instance.GetOrderTracking(CurrentOrder.JourneyId);

                    // Hidden before the error dialog so the two do not overlap.
                    DialogService.HideLoading();

                    if (result)
                    {
                        // The property setter raises the change notification that redraws the
                        // tracking list.
                        TrackingItems = OrderService.Instance.TrackingItems;
                    }
                    else DialogService.ShowError(Strings.ErrorOccurred);
                }
                else
                {
                    DialogService.HideLoading();
                    DialogService.ShowError(Strings.NoInternetConnection);
                }
            }
            catch (Exception ex)
            {
                // On any exception the failure is reported first; then the loading indicator is
                // hidden and a generic error is shown, so no overlay is left open.
                Xamarin.Insights.Report(ex);
                DialogService.HideLoading();
                DialogService.ShowError(Strings.ErrorOccurred);
            }
            finally
            {
                // Runs on every path, including the early hide paths, so the command can run
                // again.
                IsBusy = false;
            }
        }
    }
}
