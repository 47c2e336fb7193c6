/*
 * Shows one order's journey: an animated scene at the top, then the route and status, action
 * buttons, tracking events, completed uploads, bag count and both addresses. The constructor sets
 * the view model and the screen size, and the first OnAppearing awaits a fetch, builds the whole
 * view tree with SetupUserInterface, then starts looping animations chosen by ViewModel.GifImage.
 * ImageLayout places the shared Image fields into a layered RelativeLayout, and the animation
 * methods move those same fields, so a scene shows only the images that ImageLayout added for it.
 * Every loop runs while permanentRun is true, and the only place that clears it is a repeat
 * appearance on iOS. ActionsLayout and BottomLayout test the same bag-upload condition, so the
 * optional actions appear in exactly one of the two sections.
 */
using ElmeVik.ApiService;
using System;
using System.Collections.Generic;
using System.Linq;
using XLabs.Ioc;
using Xamarin.Forms;
using XLabs.Platform.Device;
using Xamarin;
using System.Threading.Tasks;

namespace VELNENIX
{
    public partial class HomeDetailPage : ContentPage
    {
        /// <summary>
        /// 1-based position of this order among orderCount orders; SetupUserInterface fills the dot
        /// at this index.
        /// </summary>
        private int orderNumber;
        /// <summary>
        /// Total number of orders being paged through; above 1, a row of dots is shown under the
        /// content.
        /// </summary>
        private int orderCount;
        /// <summary>
        /// Outer container that becomes the page Content; it wraps either the dotted page layout or
        /// the bare scroll view.
        /// </summary>
        private VELNENIXPopupLayout _PopUpLayout;
		/// <summary>
		/// False means the next OnAppearing fetches data and builds the page; OnAppearing sets it
		/// true once the scene is built.
		/// </summary>
		public bool IsNotFirst { get; set; }

		/// <summary>
		/// Shared stop flag for every animation loop. Clearing it ends each loop after the awaited
		/// step it is on, not at once.
		/// </summary>
		private bool permanentRun = true;

		/// <summary>
		/// Main sprite of the scene (plane, truck body, pickup bags or hand); OnAppearing sets its
		/// source, ImageLayout places it and AnimateThumb or AnimateTruck moves it.
		/// </summary>
		private Image frontImage = new Image ();
		/// <summary>
		/// The four rear images are reused per scene: clouds for the plane scene, trees for the
		/// road scene, a plane sprite or mid layer for pickup and delivered. They start hidden and
		/// a loop shows each one on its first pass.
		/// </summary>
		private Image rearImage = new Image () { IsVisible = false };
		private Image rearImage2 = new Image () { IsVisible = false };
		private Image rearImage3 = new Image () { IsVisible = false };
		private Image rearImage4 = new Image () { IsVisible = false };
		/// <summary>
		/// Cloud sprites with fixed sources; hidden until their loop first places them at the right
		/// edge, so they never flash at the origin.
		/// </summary>
		private Image cloudImage1 = new Image () { IsVisible = false, Source = "cloud1.png" };
		private Image cloudImage2 = new Image () { IsVisible = false, Source = "cloud2.png" };
		private Image transparentCloudImage1 = new Image () { IsVisible = false, Source = "cloudTransparent1.png" };
		private Image transparentCloudImage2 = new Image () { IsVisible = false, Source = "cloudTransparent2.png" };

		/// <summary>
		/// Holds rearImage2 in the delivered scene only, where ImageLayout stretches it across the
		/// layer.
		/// </summary>
		private AspectRatioContainer arcRearImage2 = new AspectRatioContainer () { VerticalOptions = LayoutOptions.StartAndExpand, AspectRatio = 0.5 };

		/// <summary>
		/// Screen size in device-independent units, set in the constructor: for example a
		/// 750-pixel-wide screen at scale 2 gives 375. The animations use it to start and end
		/// sprites fully off-screen.
		/// </summary>
		private double displayWidth;
		private double displayHeight;

		private bool isiPhoneSE { get; set;}

        /// <summary>
        /// Typed view of BindingContext; because of the as cast it yields null if BindingContext is
        /// set to anything other than a HomeDetailViewModel.
        /// </summary>
        private HomeDetailViewModel ViewModel
        {
            get { return BindingContext as HomeDetailViewModel; }
        }

        /// <summary>
        /// The order reference becomes the page Title, which every action button later copies into
        /// Settings.OrderRef.
        /// </summary>
        public HomeDetailPage(JourneyDetail detail, int oNumber, int oCount)
        {
            _PopUpLayout = new VELNENIXPopupLayout();
            Title = detail.OrderReference;
            orderNumber = oNumber;
            orderCount = oCount;
            BindingContext = new HomeDetailViewModel(detail);

            // Needs an IDevice registered with the XLabs resolver before this page is created.
            var device = Resolver.Resolve<IDevice>();

            // Dividing raw pixels by the display scale puts the size in the same units as
            // TranslationX and TranslateTo.
            displayWidth = device.Display.Width / device.Display.Scale;
            displayHeight = device.Display.Height / device.Display.Scale;

            // A loading background shows until SetupUserInterface builds the content and swaps it
            // out.
            if (Xamarin.Forms.Device.OS == TargetPlatform.Android)
            {
                BackgroundImage = "background.jpg";
            }
            else
            {
                BackgroundImage = "loadingOrdersBackground.jpg";
            }
            // Runs after BindingContext is set, so any bindings the XAML defines resolve against
            // the view model straight away.
            InitializeComponent();
        }

        /// <summary>
        /// Has an event-handler signature and is not an override of ContentPage.OnAppearing, so it
        /// runs only where it is attached as a handler. It is async void, so its exceptions cannot
        /// be caught by the caller.
        /// </summary>
        public async void OnAppearing(object sender, System.EventArgs e)
        {
            // Records this page as the active one in Settings whether or not the page gets
            // rebuilt.
            Settings.ActivePage = CurrentPageEnum.HomeDetailPage;
            if (!IsNotFirst)
            {
                // Awaited before the layout is built, so whatever it loads into the view model is
                // in place when SetupUserInterface reads CurrentOrder, ShowTracking and
                // TrackingItems.
                await ViewModel.ExecuteFetchCurrentOrdersTrackingCommand();

				// Must finish before the loops start, because ImageLayout inside it decides which
				// shared images sit in the scene at all.
				await SetupUserInterface();

				//Animate order type
				if (ViewModel.GifImage == "plane.gif")
				{
					frontImage.Source = "plane.png";
					rearImage.Source = "cloud1.png";
					rearImage2.Source = "cloud2.png";
					rearImage3.Source = "cloud1.png";
					rearImage4.Source = "cloud2.png";

					rearImage.WidthRequest = 80;
					rearImage2.WidthRequest = 80;
					rearImage3.WidthRequest = 80;
					rearImage4.WidthRequest = 80;

					rearImage.HeightRequest = 40;
					rearImage2.HeightRequest = 40;
					rearImage3.HeightRequest = 40;
					rearImage4.HeightRequest = 40;

					//Animate graphics
					LoadPlaneRearLayer();
					LoadPlaneMiddleLayer();
				}
				else if (ViewModel.GifImage == "road.gif")
				{
					frontImage.Source = "truckBody.png";
					rearImage2.Source = "treeGroup.png";
					rearImage3.Source = "tree1.png";

					//Animate graphics
					LoadCloudsLayer();
					LoadRoadTreesLayer ();
					AnimateTruck();
				}
				else if (ViewModel.GifImage == "pickup.gif")
				{
					frontImage.Source = "pickupBags.png";
					rearImage2.IsVisible = true;

					//Animate graphics
					LoadCloudsLayer ();
					AnimatePlane ();
					LoadTransparentCloudsLayer ();
				}
				else if (ViewModel.GifImage == "delivered.gif")
				{
                    if(ViewModel.CurrentOrder.StatusName.ToLower() != "missed collection")
                    {
                        frontImage.Source = "hand2.png";

                        // Starts the hand upright so AnimateThumb rocks it between 0 and 15
                        // degrees.
                        frontImage.Rotation = 0;
                    }
					rearImage2.Source = "deliveredMidLayer.png";
					rearImage2.IsVisible = true;

					//Animate Graphics
					LoadCloudsLayer ();
					AnimatePlane ();
					LoadTransparentCloudsLayer ();
					AnimateThumb ();
				}
                // Marks the page as built, so later appearances skip the fetch and rebuild.
                IsNotFirst = true;
            }
            else if (Xamarin.Forms.Device.OS == TargetPlatform.iOS)
            {
                // On iOS a repeat appearance clears IsNotFirst, stops every loop and asks App to
                // rebuild the Home UI. permanentRun is never set back to true in this class, so
                // loops started later on this instance exit at once.
                IsNotFirst = false;
                permanentRun = false;
                App.FetchMainUI(CurrentPageEnum.Home);
            }
        }

		#region AnimateGraphics

		/// <summary>
		/// Rocks the hand to 15 degrees and back, 1 s each way, for a 2 s cycle; both steps are
		/// awaited, so the cycles never overlap.
		/// </summary>
		private async void AnimateThumb()
		{
			while (permanentRun)
			{
				await frontImage.RotateTo(15, 1000, Easing.Linear);
				await frontImage.RotateTo(0, 1000, Easing.Linear);
			}
		}

        /// <summary>
        /// Each pass jumps rearImage to one screen width left of its slot and slides it to one
        /// width right in 25 s. With a width of 375 that is 750 units, or 30 units per second. The
        /// next pass starts only when the awaited slide ends.
        /// </summary>
        private async void AnimatePlane()
        {
			rearImage.Source = "pickupPlane.png";
            while (permanentRun)
            {
                rearImage.TranslationX = -displayWidth;
                rearImage.TranslationY = 20;
				rearImage.IsVisible = true;
                await rearImage.TranslateTo(displayWidth, 20, 25000, Easing.Linear);
            }
        }

        /// <summary>
        /// The two transparent clouds run 15 s apart. Each 30 s trip is started without await, so
        /// the cloud keeps moving during the delays. The 15 s + 15 s cycle equals the trip time, so
        /// each cloud restarts just as its previous trip ends.
        /// </summary>
        private async void LoadTransparentCloudsLayer()
        {
            while (permanentRun)
            {
                transparentCloudImage1.TranslationX = displayWidth;
                transparentCloudImage1.TranslationY = 5;
                transparentCloudImage1.IsVisible = true;

                // Not awaited, so the second cloud can launch while this one is still crossing.
                transparentCloudImage1.TranslateTo(-displayWidth, 5, 30000, Easing.Linear);

                await Task.Delay(15000);

                transparentCloudImage2.TranslationX = displayWidth;
                transparentCloudImage2.TranslationY = 30;
                transparentCloudImage2.IsVisible = true;

                transparentCloudImage2.TranslateTo(-displayWidth, 30, 30000, Easing.Linear);

                await Task.Delay(15000);
            }
        }

        /// <summary>
        /// Two opaque clouds at heights 28 and 56 on 22 s trips. The delays of 10 s + 12 s add up
        /// to the same 22 s, so each cloud is reset as it finishes and the second trails the first
        /// by 10 s.
        /// </summary>
        private async void LoadCloudsLayer()
        {
            while (permanentRun)
            {
                cloudImage1.TranslationX = displayWidth;
                cloudImage1.TranslationY = 28;
                cloudImage1.IsVisible = true;

                cloudImage1.TranslateTo(-displayWidth, 28, 22000, Easing.Linear);

                await Task.Delay(10000);

                cloudImage2.TranslationX = displayWidth;
                cloudImage2.TranslationY = 56;
                cloudImage2.IsVisible = true;

                cloudImage2.TranslateTo(-displayWidth, 56, 22000, Easing.Linear);

                await Task.Delay(12000);
            }
        }

		/// <summary>
		/// Bobs the truck body 1.5 units down then 1.5 up, 0.5 s each way; X stays pinned to 0, so
		/// only the vertical position changes.
		/// </summary>
		private async void AnimateTruck()
        {
            while (permanentRun)
            {
                await frontImage.TranslateTo(0, 1.5, 500, Easing.Linear);

                await frontImage.TranslateTo(0, -1.5, 500, Easing.Linear);
            }
        }

		/// <summary>
		/// Scrolls rearImage from the right edge to the left at height 28 over 14 s, restarting as
		/// each awaited pass ends.
		/// </summary>
		private async void LoadRoadBackgroundLayer()
		{
			while (permanentRun)
			{
				rearImage.TranslationX = displayWidth;
				rearImage.TranslationY = 28;
				rearImage.IsVisible = true;
				await rearImage.TranslateTo(-displayWidth, 28, 14000, Easing.Linear);
			}
		}

        /// <summary>
        /// Tree groups at height 2 and single trees at height 94 each take 5 s to cross. The delays
        /// of 3.5 s + 1.5 s make a 5 s cycle, so each tree image restarts just as its last trip
        /// ends.
        /// </summary>
        private async void LoadRoadTreesLayer()
        {
            while (permanentRun)
            {
                rearImage2.TranslationX = displayWidth;
                rearImage2.TranslationY = 2;
				rearImage2.IsVisible = true;
                rearImage2.TranslateTo(-displayWidth, 2, 5000, Easing.Linear);

                await Task.Delay(3500);

                rearImage3.TranslationX = displayWidth;
                rearImage3.TranslationY = 94;
                rearImage3.IsVisible = true;
                rearImage3.TranslateTo(-displayWidth, 94, 5000, Easing.Linear);

                await Task.Delay(1500);
            }
        }

        /// <summary>
        /// Uses fixed coordinates (400 to -100) rather than displayWidth. That is 500 units in 8 s,
        /// or 62.5 units per second. The 2 s + 6 s delays match the 8 s trip.
        /// </summary>
        private async void LoadPlaneRearLayer()
        {
            while (permanentRun)
            {
                rearImage.TranslationX = 400;
                rearImage.TranslationY = 5;
                rearImage.IsVisible = true;
                rearImage.TranslateTo(-100, 5, 8000, Easing.Linear);

                await Task.Delay(2000);

                rearImage3.TranslationX = 400;
                rearImage3.TranslationY = 70;
                rearImage3.IsVisible = true;
                rearImage3.TranslateTo(-100, 70, 8000, Easing.Linear);

                await Task.Delay(6000);
            }
        }

        /// <summary>
        /// Same 500-unit path as the rear layer but in 5 s (100 units per second), so these clouds
        /// pass faster and read as nearer. The 2 s + 3 s delays match the trip.
        /// </summary>
        private async void LoadPlaneMiddleLayer()
        {
            while (permanentRun)
            {
                rearImage2.TranslationX = 400;
                rearImage2.TranslationY = 100;
				rearImage2.IsVisible = true;
                rearImage2.TranslateTo(-100, 100, 5000, Easing.Linear);

                await Task.Delay(2000);

                rearImage4.TranslationX = 400;
                rearImage4.TranslationY = 35;
                rearImage4.IsVisible = true;
                rearImage4.TranslateTo(-100, 35, 5000, Easing.Linear);

                await Task.Delay(3000);
            }
        }

		#endregion


		/// <summary>
		/// Drops the tracking items when the page leaves the screen. The built view tree is kept,
		/// so an order swiped or navigated back to still shows (Android has no rebuild then); the
		/// page is only rebuilt on a later appearance once IsNotFirst has been cleared.
		/// </summary>
		public void OnDisappearing(object sender, System.EventArgs e)
        {
            // Forces a full collection of all generations, then another of generation 0 only.
            System.GC.Collect();

            System.GC.Collect(0);

            // TrackingLayout treats null as no items, so a later rebuild shows the tracking header
            // with no rows unless the fetch in OnAppearing refills them.
            ViewModel.TrackingItems = null;
        }

		/// <summary>
		/// Builds the scroll content top to bottom: scene, route and status, actions, a hairline,
		/// then the sections added by BottomLayout. It assigns Content only at the end, so any
		/// exception leaves the page showing what it had before.
		/// </summary>
		private async Task SetupUserInterface()
		{
			try
			{
				StackLayout pageLayout = new StackLayout()
				{
					VerticalOptions = LayoutOptions.FillAndExpand,
					Spacing = 0
				};

				StackLayout contentLayout = new StackLayout();

				ScrollView contentScrollview = new ScrollView();

				StackLayout innerLayout = new StackLayout()
				{
					BackgroundColor = Colours.BackgroundColour,
					Spacing = 0,
					VerticalOptions = LayoutOptions.FillAndExpand
				};

				//Image Layer
				innerLayout.Children.Add(ImageLayout());

				//Top Layout
				innerLayout.Children.Add(TopLayout());

				//Actions
				innerLayout.Children.Add(ActionsLayout(ViewModel.CurrentOrder.Actions));

				//Border
				innerLayout.Children.Add(new BoxView() { HeightRequest = 0.5, Color = Colours.CellSeparatorColour });

				//Bottom layouts
				BottomLayout(innerLayout);

				// The scroll view holds every section, so long tracking or address lists scroll
				// while the dots row below stays fixed.
				contentScrollview.Content = innerLayout;

				contentLayout.Children.Add(contentScrollview);

				pageLayout.Children.Add(contentLayout);

				// With one order no dots are shown, and pageLayout and contentLayout are dropped
				// in favour of the scroll view alone.
				if (orderCount > 1)
				{
					StackLayout dotsLayout = new StackLayout()
					{
						BackgroundColor = Colours.AlternateBackgroundColour,
						Orientation = StackOrientation.Horizontal,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						VerticalOptions = LayoutOptions.FillAndExpand,
						Padding = new Thickness(0, 2, 0, 4)
					};

					StackLayout inner = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

					// Runs i from 1 to orderCount inclusive. With orderCount 3 and orderNumber 2
					// the row reads empty, filled, empty. If orderNumber lies outside that range,
					// every dot is empty.
					for (int i = 1; i < orderCount + 1; i++)
					{
						if (i == orderNumber)
						{
							inner.Children.Add(new Image()
							{
								Source = "filledCircle.png",
								HorizontalOptions = LayoutOptions.CenterAndExpand,
								VerticalOptions = LayoutOptions.CenterAndExpand
							});
						}
						else
						{
							inner.Children.Add(new Image()
							{
								Source = "emptyCircle.png",
								HorizontalOptions = LayoutOptions.CenterAndExpand,
								VerticalOptions = LayoutOptions.CenterAndExpand
							});
						}
					}

					dotsLayout.Children.Add(inner);

					pageLayout.Children.Add(dotsLayout);
					// Both branches wrap the result in the same popup layout, so the page Content
					// is always _PopUpLayout after a successful build.
					_PopUpLayout.Content = pageLayout;
					Content = _PopUpLayout;
				}
				else
				{
					_PopUpLayout.Content = contentScrollview;
					Content = _PopUpLayout;
				}

				// Drops the loading background now that real content covers the page.
				if (Xamarin.Forms.Device.OS == TargetPlatform.iOS)
				{
					BackgroundImage = null;
				}
				else
				{
					BackgroundImage = "transparent.png";
				}
			}
			catch (Exception ex)
			{
                // Sends the exception to Xamarin Insights instead of rethrowing, so OnAppearing
                // still starts the animations after a failed build.
                Insights.Report(ex);
			}
		}

        /// <summary>
        /// Appends sections to the caller's layout in this order: tracking (only when ShowTracking
        /// is set), optional actions, order info, details, addresses.
        /// </summary>
        private void BottomLayout(StackLayout layout)
        {
            if (ViewModel.ShowTracking)
            {
                layout.Children.Add(TrackingLayout());
            }

            // Keeps non-mandatory actions with one per ActionType, namely the first of each group.
            // Two ContactUs actions and one Share give two buttons. The query is lazy and runs
            // again for each Count and foreach.
            IEnumerable<JourneyAction> actions = ViewModel.CurrentOrder.Actions.Where(m => !m.IsMandatory).GroupBy(x => x.ActionType).Select(g => g.FirstOrDefault());

            if (actions.Count() != 0)
            {

                // When any optional action is a bag upload, ActionsLayout already shows
                // every optional action near the top. This section is then skipped, so the actions
                // are not listed twice.
                if (actions.Where(o => o.ActionType == (int)JourneyActionType.BagImageUpload).Count() == 0)
                {
                    // Header band for the optional section, styled the same as the mandatory
                    // header in ActionsLayout.
                    StackLayout firstLayout = new StackLayout()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        BackgroundColor = Colours.AlternateBackgroundColour,
                        Padding = new Thickness(0, 1, 0, 1)
                    };

                    firstLayout.Children.Add(new BoxView() { Color = Colours.CellSeparatorColour, HeightRequest = 0.5 });

                    firstLayout.Children.Add(new VELNENIXLabel() { Style = Styles.VELNENIXFontLabel, Text = Strings.OptionalActions.ToUpper(), HorizontalTextAlignment = TextAlignment.Center, StyleId = "lblOptionalActions" });

                    layout.Children.Add(firstLayout);

                    StackLayout internalLayout = new StackLayout()
                    {
                        Spacing = 20,
                        Padding = new Thickness(0, 15, 0, 20),
                        BackgroundColor = Colours.AlternateBackgroundColour

                    };

                    // One button per remaining action type; Button returns null for types its
                    // switch does not list.
                    foreach (JourneyAction action in actions)
                    {
                        internalLayout.Children.Add(Button(action, false));
                    }

                    layout.Children.Add(internalLayout);
                    layout.Children.Add(new BoxView() { HeightRequest = 0.5, Color = Colours.CellSeparatorColour });

                }
            }

            // These three sections are always added, even when an order has no uploads.
            layout.Children.Add(DocumentationLayout());

            layout.Children.Add(DetailsLayout());

            layout.Children.Add(AddressLayout());
        }

        /// <summary>
        /// Stacks the scene in a 150-unit RelativeLayout. Children added later draw on top, so the
        /// order of the Add calls sets the depth order: background, rear sprite, clouds, strip, mid
        /// layers, main sprite, foreground.
        /// </summary>
        private View ImageLayout()
        {
            RelativeLayout relativeLayout = new RelativeLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HeightRequest = 150,
                MinimumHeightRequest = 150
            };

            Image background = new Image()
            {
                Aspect = Aspect.Fill,
            };

            // Road and delivered scenes share the delivered background; only pickup and plane get
            // their own.
            if (ViewModel.GifImage == "pickup.gif")
            {
                background.Source = "pickupBackground.png";
            }
            else if (ViewModel.GifImage == "plane.gif")
            {
                background.Source = "sky.png";
            }
            else
            {
                background.Source = "deliveredBackground.png";
            }

            // Constraints size the background to the full width and height of the layout.
            relativeLayout.Children.Add(new AspectRatioContainer() { VerticalOptions = LayoutOptions.StartAndExpand, Content = background, AspectRatio = 0.5 }
            , Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) => { return parent.Width; }), Constraint.RelativeToParent((parent) => { return parent.Height; }));

            //Rear layer
            relativeLayout.Children.Add(rearImage, Constraint.Constant(0), Constraint.Constant(0));

            if (ViewModel.GifImage == "pickup.gif" || ViewModel.GifImage == "delivered.gif")
            {
				// Transparent clouds are only added for pickup and delivered, the scenes whose
				// OnAppearing branches run LoadTransparentCloudsLayer.
				relativeLayout.Children.Add(transparentCloudImage1, Constraint.Constant(0), Constraint.Constant(0));
				relativeLayout.Children.Add(transparentCloudImage2, Constraint.Constant(0), Constraint.Constant(0));
            }

			if (ViewModel.GifImage != "plane.gif")
			{
				// The plane scene gets no opaque clouds here; its clouds are the rear images moved
				// by the plane layer loops.
				relativeLayout.Children.Add(cloudImage1, Constraint.Constant(0), Constraint.Constant(0));

				relativeLayout.Children.Add(cloudImage2, Constraint.Constant(0), Constraint.Constant(0));
			}

            // The hand image, for delivered only
            if (ViewModel.GifImage == "delivered.gif")
            {
                var leftMargin = 0.0;
                if (Xamarin.Forms.Device.OS == TargetPlatform.iOS)
                {
                    // Offsets the hand as if centring a 320-unit-wide area: a 375-wide screen
                    // gives (375 - 320) / 2 = 27.5, and a 320-wide screen gives 0.
                    leftMargin += ((displayWidth - 320) / 2);
                }
                relativeLayout.Children.Add(frontImage, Constraint.Constant(leftMargin), Constraint.Constant(0));
            }

            if (ViewModel.GifImage == "road.gif" || ViewModel.GifImage == "delivered.gif")
			{

				// The road scene gets the road strip, the delivered scene a grass strip; both are
				// stretched to the full layer.
				var roadOrGrass = new AspectRatioContainer() { VerticalOptions = LayoutOptions.StartAndExpand, Content = (ViewModel.GifImage == "road.gif") ? new Image() { Source = "road.png", Aspect = Aspect.Fill } : new Image() { Source = "greenStrip.png", Aspect = Aspect.Fill }, AspectRatio = 0.5 };

                relativeLayout.Children.Add(roadOrGrass, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) => { return parent.Width; }), Constraint.RelativeToParent((parent) => { return parent.Height; }));

			}

			// Only the delivered mid layer is stretched and lifted 12 units; in other scenes
			// rearImage2 keeps its natural size and its loop moves it.
			if (ViewModel.GifImage == "delivered.gif")
			{
                rearImage2.Aspect = Aspect.Fill;
                arcRearImage2.Content = rearImage2;
                relativeLayout.Children.Add(arcRearImage2, Constraint.Constant(0), Constraint.Constant(-12), Constraint.RelativeToParent((parent) => { return parent.Width; }), Constraint.RelativeToParent((parent) => { return parent.Height; }));
            }
            else
            {
                relativeLayout.Children.Add(rearImage2, Constraint.Constant(0), Constraint.Constant(0));
            }

			// Added after rearImage2, so the foreground trees of the road scene draw above the
			// tree group.
			relativeLayout.Children.Add(rearImage3, Constraint.Constant(0), Constraint.Constant(0));

            relativeLayout.Children.Add(rearImage4, Constraint.Constant(0), Constraint.Constant(0));

#pragma warning disable 0618
            if (Xamarin.Forms.Device.OS == TargetPlatform.Android)
            {
                if (ViewModel.GifImage != "delivered.gif")
                {
                    // Android uses fixed offsets per scene: 20,0 for the plane, 18,15 for the
                    // truck and 40,0 for the pickup bags.
                    var leftMargin = 20;
                    var topMargin = 0;
                    if (ViewModel.GifImage == "road.gif")
                    {
                        leftMargin = 18;
                        topMargin = 15;
                    }
                    else if (ViewModel.GifImage == "pickup.gif")
                    {
                        leftMargin = 40;
                        topMargin = 0;
                    }
                    // Added after every rear layer, so the plane, truck or bags draw in front of
                    // clouds and trees.
                    relativeLayout.Children.Add(frontImage, Constraint.Constant(leftMargin), Constraint.Constant(topMargin));

                    if (ViewModel.GifImage == "road.gif")
                    {
                        // The wheels share the body's offset but are never animated, so the body
                        // bobs over still wheels.
                        relativeLayout.Children.Add(new Image() { Source = "wheels.png" }, Constraint.Constant(leftMargin), Constraint.Constant(topMargin));
                    }
                }
            }
            else
            {
                if (ViewModel.GifImage != "delivered.gif")
                {
                    // iOS centres on a 320-unit width: at 375 wide the plane and truck sit at
                    // 27.5, the truck 10 units lower. The pickup bags add 10 more, giving 37.5.
                    var leftMargin = 0.0;
                    leftMargin += ((displayWidth - 320) / 2);
                    var topMargin = 0;
                    if (ViewModel.GifImage == "road.gif")
                    {
                        topMargin = 10;
                    }
                    else if (ViewModel.GifImage == "pickup.gif")
                    {
                        leftMargin = 10 + ((displayWidth - 320) / 2);
                    }
                    relativeLayout.Children.Add(frontImage, Constraint.Constant(leftMargin), Constraint.Constant(topMargin));

                    if (ViewModel.GifImage == "road.gif")
                    {
                        relativeLayout.Children.Add(new Image() { Source = "wheels.png" }, Constraint.Constant(leftMargin), Constraint.Constant(topMargin));
                    }
                }
            }
#pragma warning restore 0618

            //Foreground layer
            AspectRatioContainer foregroundLayer = new AspectRatioContainer()
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                Content = new Image() { Source = "foreground.png", Aspect = Aspect.Fill },
                AspectRatio = 0.5
            };

            // Added last so the foreground overlays every moving layer.
            relativeLayout.Children.Add(foregroundLayer, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) => { return parent.Width; }), Constraint.RelativeToParent((parent) => { return parent.Height; }));

            return relativeLayout;
        }

        /// <summary>
        /// Builds the header: origin and destination cities in upper case around an arrow, the
        /// status between two 1-unit rules, then the order number.
        /// </summary>
        private View TopLayout()
        {
            StackLayout nestedStackLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            VELNENIXLabel originCity = new VELNENIXLabel()
            {
                Style = Styles.TitleFontVELNENIXLabelBlue,
                StyleId = "lblOriginCity",
				HorizontalOptions = LayoutOptions.Center,
				Text = ViewModel.CurrentOrder.Origin.City.ToUpper()
            };

            Image arrow = new Image()
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Source = "arrow.png"
            };

            VELNENIXLabel destinationCity = new VELNENIXLabel()
            {
                Style = Styles.TitleFontVELNENIXLabelBlue,
                StyleId = "lblDestinationCity",
				HorizontalOptions = LayoutOptions.Center,
				Text = ViewModel.CurrentOrder.Destination.City.ToUpper()
            };

            nestedStackLayout.Children.Add(originCity);

            nestedStackLayout.Children.Add(arrow);

            nestedStackLayout.Children.Add(destinationCity);

			StackLayout statusLayout = new StackLayout() { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.Center };

			StackLayout thirdLayout = new StackLayout()
			{
				Orientation = StackOrientation.Vertical
			};

            // iOS gets 5 units of top padding above the status text; Android gets none.
            if (Device.OS == TargetPlatform.iOS)
            {
                thirdLayout.Padding = new Thickness(0, 5, 0, 0);
            }
            else
            {
                thirdLayout.Padding = new Thickness(0);
            }

			VELNENIXLabel status = new VELNENIXLabel()
			{
				Text = ViewModel.StatusName,
				Style = Styles.TitleFontVELNENIXLabel,
				HorizontalOptions = LayoutOptions.Center
			};

			thirdLayout.Children.Add(status);

			statusLayout.Children.Add(new BoxView() { Color = Colours.AttentionButtonBackgroundColour, HeightRequest = 1 });

			statusLayout.Children.Add(thirdLayout);

			statusLayout.Children.Add(new BoxView() { Color = Colours.AttentionButtonBackgroundColour, HeightRequest = 1 });

			StackLayout order = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center, Spacing = 0, Padding = new Thickness(0, 10, 0, 20) };

			VELNENIXBoldLabel orderNo = new VELNENIXBoldLabel()
			{
                Style = Styles.StandardFontLabelBold,
                StyleId = "lblOrderNo"
			};

            // The binding path resolves against the inherited BindingContext, so the label shows
            // the view model's OrderNo and updates if that property raises change notifications.
            orderNo.SetBinding(Label.TextProperty, "OrderNo");

			order.Children.Add(new Label() { Style = Styles.StandardFontLabel, StyleId = "lblOrderNo", Text = "Order No: " });
			order.Children.Add(orderNo);


			statusLayout.Children.Add(order);

			StackLayout headerLayout = new StackLayout() { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.CenterAndExpand, Spacing = 20, Padding = new Thickness(0, 20, 0, 0) };

			headerLayout.Children.Add(nestedStackLayout);

			headerLayout.Children.Add(statusLayout);

			return headerLayout;
        }

        /// <summary>
        /// Lists mandatory actions first, then optional actions only when one of them is a bag
        /// upload, then a review button if the order requests one.
        /// </summary>
        private View ActionsLayout(ICollection<JourneyAction> actions)
        {
            StackLayout layout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 20,
                Padding = new Thickness(0, 15, 0, 20)
            };

            // Set when any section is added; if it stays false the bottom padding is removed,
            // leaving only the 15-unit top gap.
            bool exists = false;

            // Mandatory actions with one per ActionType, like the optional list in BottomLayout;
            // they get the orange style through Button(action, true).
            IEnumerable<JourneyAction> evaluatedActions = actions.Where(m => m.IsMandatory).GroupBy(x => x.ActionType).Select(g => g.FirstOrDefault());

            if (evaluatedActions.Count() > 0)
            {
                exists = true;

                StackLayout mandatoryLayout = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Colours.AlternateBackgroundColour,
                    Padding = new Thickness(0, 1, 0, 1)
                };

                mandatoryLayout.Children.Add(new BoxView() { Color = Colours.CellSeparatorColour, HeightRequest = 0.5 });

                mandatoryLayout.Children.Add(new VELNENIXLabel() { Style = Styles.VELNENIXFontLabel, Text = Strings.ActionsRequired.ToUpper(), HorizontalTextAlignment = TextAlignment.Center, StyleId = "lblActionsRequired" });

                layout.Children.Add(mandatoryLayout);

                foreach (JourneyAction action in evaluatedActions)
                {
                    layout.Children.Add(Button(action, true));
                }
            }

            evaluatedActions = actions.Where(m => !m.IsMandatory).GroupBy(x => x.ActionType).Select(g => g.FirstOrDefault());

            // An optional bag upload pulls every optional action up into this section.
            // BottomLayout checks the same condition and skips its own list.
            if ((evaluatedActions.Where(o => o.ActionType == (int)JourneyActionType.BagImageUpload).Count()) > 0)
            {
                exists = true;

                StackLayout optionalLayout = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Colours.AlternateBackgroundColour,
                    Padding = new Thickness(0, 1, 0, 1)
                };

                optionalLayout.Children.Add(new BoxView() { Color = Colours.CellSeparatorColour, HeightRequest = 0.5 });

                optionalLayout.Children.Add(new VELNENIXLabel() { Style = Styles.VELNENIXFontLabel, Text = Strings.OptionalActions.ToUpper(), HorizontalTextAlignment = TextAlignment.Center, StyleId = "lblOptionalActions" });

                layout.Children.Add(optionalLayout);

                foreach (JourneyAction action in evaluatedActions)
                {
                    layout.Children.Add(Button(action, false));
                }
            }

            // The review button is separate from the action list; it opens RateUsPage modally,
            // wrapped in a NavigationPage, for this journey's id.
            if (ViewModel.CurrentOrder.RequestReview)
            {
                exists = true;

                VELNENIXCurvedButton button = new VELNENIXCurvedButton()
                {
                    Text = Strings.RequestReview,
                    Style = Styles.OrangeBackgroundButtonStyle,
                    StyleId = "btnReviewRequest",
                    WidthRequest = 200,
                    MinimumWidthRequest = 200,
                    HorizontalOptions = LayoutOptions.Center
                };

                button.Clicked += (sender, e) =>
                {
                    // The same flags and order reference are stored before navigation here as in
                    // most action handlers.
                    Keys.CallToActionAffected = true;
                    Settings.HomePopUpShown = true;
                    Settings.OrderRef = Title;
                    Navigation.PushModalAsync(new NavigationPage(new RateUsPage(ViewModel.CurrentOrder.JourneyId, true)));
                };

                layout.Children.Add(button);
            }

            if (!exists)
            {
                layout.Padding = new Thickness(0, 15, 0, 0);
            }

            return layout;
        }

        /// <summary>
        /// Returns a 200-wide centred button for one action type, orange when mandatory and
        /// standard otherwise. Document and bag uploads use fixed strings for their text; the rest
        /// use ViewModel.ActionText. Unlisted types return null.
        /// </summary>
        private View Button(JourneyAction action, bool mandatory)
        {
            Style style = (mandatory) ? Styles.OrangeBackgroundButtonStyle : Styles.StandardButtonStyle;

            switch (action.ActionType)
            {
                case (int)JourneyActionType.PaymentRequired:
                    VELNENIXCurvedButton paymentButton = new VELNENIXCurvedButton()
                    {
                        Text = ViewModel.ActionText(action.ActionType),
                        Style = style,
                        StyleId = "btnPayment",
                        WidthRequest = 200,
                        MinimumWidthRequest = 200,
                        HorizontalOptions = LayoutOptions.Center
                    };
                    // Opens a WebPage with the action's AdditionalInfo and its text, pushed onto
                    // the navigation stack rather than shown modally.
                    paymentButton.Clicked += (sender, e) =>
                    {
                        Keys.CallToActionAffected = true;
                        Settings.HomePopUpShown = true;
                        Settings.OrderRef = Title;
                        Navigation.PushAsync(new WebPage(action.AdditionalInfo, ViewModel.ActionText(action.ActionType)));
                    };
                    return paymentButton;
                case (int)JourneyActionType.Share:
                    VELNENIXCurvedButton shareButton = new VELNENIXCurvedButton()
                    {
                        Text = ViewModel.ActionText(action.ActionType),
                        Style = style,
                        StyleId = "btnShare",
                        WidthRequest = 200,
                        MinimumWidthRequest = 200,
                        HorizontalOptions = LayoutOptions.Center
                    };

                    shareButton.Clicked += (sender, e) =>
                    {
                        Keys.CallToActionAffected = true;
                        Settings.OrderRef = Title;
                        // On iOS the share action switches the enclosing TabbedPage to its second
                        // tab instead of pushing a page. This relies on the page sitting exactly
                        // three Parent levels below that TabbedPage.
                        if (Device.OS == TargetPlatform.iOS)
                        {
                            TabbedPage parentPage = (this.Parent.Parent.Parent as TabbedPage);
                            parentPage.CurrentPage = parentPage.Children[1];
                        }
                        else
                        {
                            Settings.HomePopUpShown = true;
                            Navigation.PushAsync(new ShareUsPage());
                        }
                    };

                    return shareButton;

                case (int)JourneyActionType.ContactUs:
                    VELNENIXCurvedButton contactButton = new VELNENIXCurvedButton()
                    {
                        Text = ViewModel.ActionText(action.ActionType),
                        Style = style,
                        StyleId = "btnContact",
                        WidthRequest = 200,
                        MinimumWidthRequest = 200,
                        HorizontalOptions = LayoutOptions.Center
                    };
                    // Unlike the other action handlers, this one leaves Keys.CallToActionAffected
                    // unchanged.
                    contactButton.Clicked += (sender, e) =>
                    {
                        Settings.OrderRef = Title;
                        // Same TabbedPage walk as Share, but it selects the tab at index 3.
                        if (Device.OS == TargetPlatform.iOS)
                        {
                            TabbedPage parentPage = (this.Parent.Parent.Parent as TabbedPage);
                            parentPage.CurrentPage = parentPage.Children[3];
                        }
                        else
                        {
                            Settings.HomePopUpShown = true;
                            Navigation.PushAsync(new ContactUsPage());
                        }
                    };
                    return contactButton;

                case (int)JourneyActionType.DocumentImageUpload:
                    VELNENIXCurvedButton documentButton = new VELNENIXCurvedButton()
                    {
                        Text = Strings.DocumentUploadAction,
						Image = "upload.png",
						Style = style,
                        StyleId = "btnDocument",
                        WidthRequest = 200,
                        MinimumWidthRequest = 200,
                        HorizontalOptions = LayoutOptions.Center
                    };
                    // The document and bag handlers both open their upload pages modally and pass
                    // the whole current order.
                    documentButton.Clicked += (sender, e) =>
                    {
                        Keys.CallToActionAffected = true;
                        Settings.HomePopUpShown = true;
                        Settings.OrderRef = Title;
                        Navigation.PushModalAsync(new DocumentUploadPage(ViewModel.CurrentOrder));
                    };
                    return documentButton;
                case (int)JourneyActionType.BagImageUpload:

                    VELNENIXCurvedButton bagButton = new VELNENIXCurvedButton()
                    {
                        Text = Strings.BagUploadAction,
                        Style = style,
                        StyleId = "btnBag",
                        WidthRequest = 200,
                        MinimumWidthRequest = 200,
                        HorizontalOptions = LayoutOptions.Center
                    };
                    bagButton.Clicked += (sender, e) =>
                    {
                        Keys.CallToActionAffected = true;
                        Settings.HomePopUpShown = true;
                        Settings.OrderRef = Title;
                        Navigation.PushModalAsync(new PhotoUploadPage(ViewModel.CurrentOrder));
                    };
                    return bagButton;

                case (int)JourneyActionType.PrintLabels:
                    VELNENIXCurvedButton printButton = new VELNENIXCurvedButton()
                    {
                        Text = ViewModel.ActionText(action.ActionType),
                        Style = style,
                        StyleId = "btnPrint",
                        WidthRequest = 200,
                        MinimumWidthRequest = 200,
                        HorizontalOptions = LayoutOptions.Center
                    };
                    // Asks for confirmation first; the flags are set and the WebPage opened only
                    // when the user taps Continue, so Cancel leaves everything as it was.
                    printButton.Clicked += async (sender, e) =>
                    {
                        var leave = await DisplayAlert("Leave App", Strings.LeaveAppForPrint, "Continue", "Cancel");

                        if (leave)
                        {
                            Keys.CallToActionAffected = true;
                            Settings.HomePopUpShown = true;
                            Settings.OrderRef = Title;
                            await Navigation.PushAsync(new WebPage(action.AdditionalInfo, ViewModel.ActionText(action.ActionType)));
                        }
                    };
                    return printButton;

                case (int)JourneyActionType.GoToWebsite:
                    VELNENIXCurvedButton websiteButton = new VELNENIXCurvedButton()
                    {
                        Text = ViewModel.ActionText(action.ActionType),
                        Style = style,
                        StyleId = "btnWebsite",
                        WidthRequest = 200,
                        MinimumWidthRequest = 200,
                        HorizontalOptions = LayoutOptions.Center
                    };
                    websiteButton.Clicked += (sender, e) =>
                    {
                        Keys.CallToActionAffected = true;
                        Settings.HomePopUpShown = true;
                        Settings.OrderRef = Title;
                        Navigation.PushAsync(new WebPage(action.AdditionalInfo, ViewModel.ActionText(action.ActionType)));
                    };
                    return websiteButton;

                case (int)JourneyActionType.DocumentationRequired:
                    VELNENIXCurvedButton docsButton = new VELNENIXCurvedButton()
                    {
                        Text = ViewModel.ActionText(action.ActionType),
                        Style = style,
                        StyleId = "btnDocs",
                        WidthRequest = 200,
                        MinimumWidthRequest = 200,
                        HorizontalOptions = LayoutOptions.Center
                    };
                    // Same confirm-then-open pattern as PrintLabels, with its own message text.
                    docsButton.Clicked += async (sender, e) =>
                    {
                       var leave = await DisplayAlert("Leave App", Strings.LeaveAppForDocumentation, "Continue", "Cancel");

                        if (leave)
                        {
                            Keys.CallToActionAffected = true;
                            Settings.HomePopUpShown = true;
                            Settings.OrderRef = Title;
                            await Navigation.PushAsync(new WebPage(action.AdditionalInfo, ViewModel.ActionText(action.ActionType)));
                        }
                    };

                    return docsButton;
                default:

                    return null;
            }
        }

        /// <summary>
        /// Builds the tracking section: a TRACKING title between two short rules, then one block
        /// per item in the view model's order. With no items, only the title is shown.
        /// </summary>
        private View TrackingLayout()
        {
            StackLayout trackingLayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 40,
                BackgroundColor = Colours.AlternateBackgroundColour,
                Padding = new Thickness(20)
            };

            //Horizontal layout for border and text
            StackLayout borderAndText = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

			StackLayout secondLayout = new StackLayout()
			{
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};

			secondLayout.Children.Add(new BoxView() { Color = Colours.AttentionButtonBackgroundColour, HeightRequest = 2 });

			borderAndText.Children.Add(secondLayout);

            borderAndText.Children.Add(new VELNENIXLabel() { Text = "TRACKING", Style = Styles.TitleFontVELNENIXLabel, StyleId = "lblTrackingTitle" });

			StackLayout thirdLayout = new StackLayout()
			{
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};

            thirdLayout.Children.Add(new BoxView() { Color = Colours.AttentionButtonBackgroundColour, HeightRequest = 2 });

            borderAndText.Children.Add(thirdLayout);

            var tracking = new StackLayout() { VerticalOptions = LayoutOptions.Start, Spacing = 10 };

            if (ViewModel.TrackingItems != null)
            {
                // Only the first item skips the splitter drawn above each block.
                bool first = true;
                foreach (TrackingItem item in ViewModel.TrackingItems)
                {
                    tracking.Children.Add(InnerTracking(item, first));
                    first = false;
                }
            }

            trackingLayout.Children.Add(borderAndText);

            trackingLayout.Children.Add(tracking);

            return trackingLayout;
        }

        /// <summary>
        /// Renders one tracking event: a tick for completed events or a circle otherwise, and
        /// beside it the date, status name and location.
        /// </summary>
        private View InnerTracking(TrackingItem item, bool first)
        {
            StackLayout layout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
            };

            string iconSource = "circle.png";

            if (item.IsCompleted)
            {
                iconSource = "tick.png";
            }
            else
            {
                iconSource = "circle.png";
            }

            Label dateTimeLabel = new Label() { Style = Styles.StandardFontLabel };

            // A Pick Up event shows only day/month/two-digit year; other completed events add the
            // 24-hour time, and pending ones add "(estimated)". EventDateTime is read through
            // Value, so every item needs a date, and a null one throws InvalidOperationException.
            if (item.StatusName == "Pick Up")
            {
                dateTimeLabel.Text = item.EventDateTime.Value.ToString("dd/MM/yy");
            }
            else if (item.IsCompleted)
            {
                dateTimeLabel.Text = item.EventDateTime.Value.ToString("dd/MM/yy HH:mm");
            }
            else
            {
                dateTimeLabel.Text = item.EventDateTime.Value.ToString("dd/MM/yy") + " (estimated)";
            }

            Image icon = new Image()
            {
                Aspect = Aspect.AspectFit,
                Source = iconSource
            };

            Label status = new Label() { Style = Styles.StandardFontLabel, HorizontalTextAlignment = TextAlignment.Start, Text = item.StatusName };

            Label location = new Label() { Style = Styles.StandardFontLabel, HorizontalTextAlignment = TextAlignment.Start, Text = item.Location };

            var detailLayout = new StackLayout() { Orientation = StackOrientation.Horizontal };

            var textLayout = new StackLayout() { Orientation = StackOrientation.Vertical };

            var separatorLayout = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.StartAndExpand, Padding = new Thickness(5, 0) };

            separatorLayout.Children.Add(new Image() { Aspect = Aspect.AspectFit, Source = "splitter.png" });

            textLayout.Children.Add(dateTimeLabel);

            textLayout.Children.Add(status);

            textLayout.Children.Add(location);

            detailLayout.Children.Add(icon);

            detailLayout.Children.Add(textLayout);

            // The splitter goes above the item, so it separates the item from the one before it.
            if (!first)
            {
                layout.Children.Add(separatorLayout);
            }

            layout.Children.Add(detailLayout);

            return layout;
        }

        /// <summary>
        /// Builds the ORDER INFO section. When the order has completed actions, it adds an UPLOADS
        /// list with one ticked row per action type.
        /// </summary>
        private View DocumentationLayout()
        {
            StackLayout actionLayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 30,
                BackgroundColor = Colours.AlternateBackgroundColour,
                Padding = new Thickness(20)
            };

            StackLayout labelStackLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

			StackLayout secondLayout = new StackLayout()
			{
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};

			secondLayout.Children.Add(new BoxView() { Color = Colours.AttentionButtonBackgroundColour, HeightRequest = 2 });

			labelStackLayout.Children.Add(secondLayout);

			labelStackLayout.Children.Add(new VELNENIXLabel() { Text = "ORDER INFO", Style = Styles.TitleFontVELNENIXLabel, StyleId="lblDocumentationTitle" });

			StackLayout thirdLayout = new StackLayout()
			{
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};

            thirdLayout.Children.Add(new BoxView() { Color = Colours.AttentionButtonBackgroundColour, HeightRequest = 2 });

            labelStackLayout.Children.Add(thirdLayout);

            actionLayout.Children.Add(labelStackLayout);

            ICollection<JourneyAction> uploads = ViewModel.CurrentOrder.CompletedActions;

            if (uploads.Count > 0)
            {
                StackLayout uploadsLayout = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                uploadsLayout.Children.Add(new VELNENIXLabel() { Text = "UPLOADS", Style = Styles.VELNENIXFontLabelBold });

                uploadsLayout.Children.Add(new BoxView() { Color = Colours.CellSeparatorColour, HeightRequest = 0.5 });


                // Deduplicates by ActionType as the action lists do. Each row's StyleId is "lbl"
                // plus the numeric type, so type 4 gives "lbl4".
                IEnumerable<JourneyAction> evaluatedUploads = uploads.GroupBy(x => x.ActionType).Select(g => g.FirstOrDefault());

                foreach (JourneyAction upload in evaluatedUploads)
                {
                    StackLayout uploadLayout = new StackLayout()
                    {
                        Orientation = StackOrientation.Horizontal,
                    };
                    uploadLayout.Children.Add(new Image() { Aspect = Aspect.AspectFit, Source = "tick.png", HeightRequest = 35, WidthRequest = 35 });
                    uploadLayout.Children.Add(new Label() { Text = ViewModel.ActionText(upload.ActionType), StyleId = string.Format("lbl{0}", upload.ActionType), Style = Styles.StandardFontLabel, VerticalOptions = LayoutOptions.Center });
                    uploadsLayout.Children.Add(uploadLayout);
                    uploadsLayout.Children.Add(new BoxView() { Color = Colours.CellSeparatorColour, HeightRequest = 0.5 });
                }

                actionLayout.Children.Add(uploadsLayout);
            }

            return actionLayout;
        }
        /// <summary>
        /// Shows a DETAILS heading and the order's bag count.
        /// </summary>
        private View DetailsLayout()
        {
            StackLayout stackLayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(20),
                BackgroundColor = Colours.AlternateBackgroundColour
            };

            //Number of Bags
            stackLayout.Children.Add(new VELNENIXLabel() { Text = "DETAILS", Style = Styles.VELNENIXFontLabelBold, StyleId = "lblDetailsTitle" });

            stackLayout.Children.Add(new BoxView() { Color = Colours.CellSeparatorColour, HeightRequest = 0.5 });

            stackLayout.Children.Add(new Label() { Text = ("Number of Bags: " + ViewModel.CurrentOrder.NumberOfBags.ToString()), Style = Styles.StandardFontLabel });

            return stackLayout;
        }

        /// <summary>
        /// Shows the collection (origin) address above the destination, each under a heading and
        /// hairline and built by AddressFormat.
        /// </summary>
        private View AddressLayout()
        {
            StackLayout actionLayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 20,
                Padding = new Thickness(20),
                BackgroundColor = Colours.AlternateBackgroundColour
            };

            StackLayout firstLayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            firstLayout.Children.Add(new VELNENIXLabel() { Text = "COLLECTION", Style = Styles.VELNENIXFontLabelBold, StyleId = "lblOriginTitle" });

            firstLayout.Children.Add(new BoxView() { Color = Colours.CellSeparatorColour, HeightRequest = 0.5 });

            firstLayout.Children.Add(AddressFormat(ViewModel.CurrentOrder.Origin));

            StackLayout secondLayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            secondLayout.Children.Add(new VELNENIXLabel() { Text = "DESTINATION", Style = Styles.VELNENIXFontLabelBold, StyleId = "lblDestinationTitle" });

            secondLayout.Children.Add(new BoxView() { Color = Colours.CellSeparatorColour, HeightRequest = 0.5 });

            secondLayout.Children.Add(AddressFormat(ViewModel.CurrentOrder.Destination));

            actionLayout.Children.Add(firstLayout);

            actionLayout.Children.Add(secondLayout);

            return actionLayout;
        }

        private View AddressFormat(AddressSummary summary)
        {
            StackLayout firstLayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 0, 20)
            };

            List<View> internalLayouts = new List<View>();

            if (summary.CompanyName != null)
            {
                internalLayouts.Add(new Label() { Text = summary.CompanyName, Style = Styles.StandardFontLabel, StyleId = "lblCompanyName" });
            }

            if (summary.Line1 != null)
            {
                internalLayouts.Add(new Label() { Text = summary.Line1, Style = Styles.StandardFontLabel, StyleId = "lblLine1" });
            }

            if (summary.Line2 != null)
            {
                internalLayouts.Add(new Label() { Text = summary.Line2, Style = Styles.StandardFontLabel, StyleId = "lblLine2" });
            }

            if (summary.Line3 != null)
            {
                internalLayouts.Add(new Label() { Text = summary.Line3, Style = Styles.StandardFontLabel, StyleId = "lblLine3" });
            }

            if (summary.Postcode != null)
            {
                internalLayouts.Add(new Label() { Text = summary.Postcode, Style = Styles.StandardFontLabel, StyleId = "lblPostCode" });
            }

            if (summary.City != null)
            {
                internalLayouts.Add(new Label() { Text = summary.City, Style = Styles.StandardFontLabel, StyleId = "lblCity" });
            }

            if (summary.State != null)
            {
                internalLayouts.Add(new Label() { Text = summary.State, Style = Styles.StandardFontLabel, StyleId = "lblState" });
            }

            if (summary.CountryName != null)
            {
                internalLayouts.Add(new Label() { Text = summary.CountryName, Style = Styles.StandardFontLabel, StyleId = "lblCountryName" });
            }

            foreach (View layout in internalLayouts)
            {
                firstLayout.Children.Add(layout);
            }

            return firstLayout;
        }
    }
}
