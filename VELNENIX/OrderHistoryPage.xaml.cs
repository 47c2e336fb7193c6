/*
 * Shows a user's past orders. The constructor binds a new OrderHistoryViewModel and sets the title
 * and a toolbar that depends on the platform. Each time the page appears, it awaits the view
 * model's fetch and then rebuilds the page's Content from OrderHistory, so the UI reflects only
 * the latest fetched data. Each order becomes a card showing the route, the reference, a
 * delivered, status or estimate line, and possibly a rate button that opens the rating page for
 * that journey.
 */
using System;
using ElmeVik.ApiService;
using Xamarin.Forms;
using VELNENIX;

namespace VELNENIX
{
	public partial class OrderHistoryPage : ContentPage
	{
		/// <summary>
		/// Cast of the BindingContext set in the constructor; yields null if BindingContext is
		/// later replaced by another type.
		/// </summary>
		OrderHistoryViewModel ViewModel
		{
			get { return this.BindingContext as OrderHistoryViewModel; }
		}

		public OrderHistoryPage ()
		{
			Settings.ActivePage = CurrentPageEnum.Undefined;

			// Assigned before InitializeComponent so XAML bindings resolve against this view model
			// and ViewModel is non-null when Appearing fires.
			BindingContext = new OrderHistoryViewModel ();

			InitializeComponent ();

			SetupEventHandlers ();

			Title = Strings.OrderHistory;

			// Android gets a transparent title icon and no toolbar item; other platforms get a cog
			// button that pushes CogActionPage.
			if(Device.OS == TargetPlatform.Android)
			{
				NavigationPage.SetTitleIcon(this, "transparent.png");
			}
			else
			{
				//ADD COG COMMAND
				this.ToolbarItems.Add(new ToolbarItem{Icon = "cog.png", Command = new Command(()=>
						{
							this.Navigation.PushAsync(new CogActionPage());
						})});
			}




			// Pages pushed from here show a back button with no text.
			NavigationPage.SetBackButtonTitle(this,"");
		}

		void SetupEventHandlers ()
		{
			// Runs on every appearance, including a return from RateUsPage, so the history is
			// refetched and redrawn each time; SetupUserInterface must follow the await because it
			// reads the OrderHistory the fetch fills.
			this.Appearing += async(object sender, System.EventArgs e) => 
			{
				await ViewModel.ExecuteFetchOrdersCommand();

				SetupUserInterface();
			};

		}

		void SetupUserInterface()
		{
			// With an empty history, or none fetched, the list is replaced by a single notice label.
			if(ViewModel.OrderHistory != null && ViewModel.OrderHistory.Count > 0)
			{
				// Cards are stacked in the same sequence as OrderHistory, inside a scroll view so
				// long histories can scroll.
				var scrollView = new ScrollView();
				var layout = new StackLayout
				{
					StyleId = "orderHistoryLayout",
					BackgroundColor = Colours.BackgroundColour,
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};

				foreach(var order in ViewModel.OrderHistory)
				{
					layout.Children.Add(OrderLayout(order));
				}

				scrollView.Content = layout;

				Content = scrollView;
			}
			else
			{
				var layout = new StackLayout
				{
					BackgroundColor = Colours.BackgroundColour,
					Spacing = 10,
					Padding = new Thickness(20),
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Children =
					{
						new Label{Text = "No previous orders to display", 
						TextColor = Colours.mainFontColour,
						StyleId  = "lblNoOrders"}
					}
				};

				Content = layout;
			}
		}

		/// <summary>
		/// Builds one order card: an outer stack holding the padded content block, then a 1-unit
		/// separator line.
		/// </summary>
		View OrderLayout(JourneySummary  order)
		{
			var layout = new StackLayout
			{
				BackgroundColor = Colours.BackgroundColour,
				Padding = new Thickness(0)
			};

			var main = new StackLayout
			{
				BackgroundColor = Colours.BackgroundColour,
				Padding = new Thickness(20, 30),
				Children = 
				{
					new VELNENIXLabel
					{
						// For example, origin Leeds and destination York give "LEEDS to YORK".
						Text = order.Origin.City.ToUpper() + " to " + order.Destination.City.ToUpper() ,
						Style = Styles.TitleFontVELNENIXLabelBlue,
						StyleId = "lblTitle"
					},
					new StackLayout
					{
						Orientation = StackOrientation.Horizontal,
						HorizontalOptions = LayoutOptions.StartAndExpand,
						Children = 
						{
							new Label
							{
								Text = "Order ref: ",
								Style = Styles.StandardFontLabel,
								StyleId = "lblOrderRef"
							},
							new VELNENIXBoldLabel
							{
								Text = order.OrderReference,
								Style = Styles.StandardFontLabelBold,
								StyleId = "lblOrderRefValue"
							}
						}
					},
					new StackLayout
					{
						Orientation = StackOrientation.Horizontal,
						HorizontalOptions = LayoutOptions.StartAndExpand
					}
				}
			};

			// Children[2] is the empty horizontal row declared third in main. A delivery time
			// takes precedence; otherwise the status is shown unless it is exactly "On Time",
			// which is a case-sensitive match, in which case CollectionDate is shown as the
			// estimate.
			if(order.TimeDelivered.HasValue)
			{
				(main.Children[2] as StackLayout).Children.Add(new Label{Text = "Delivered On: ", Style = Styles.StandardFontLabel, HorizontalOptions = LayoutOptions.Start, StyleId = "lblDelivered" });
				(main.Children[2] as StackLayout).Children.Add(new VELNENIXBoldLabel{ Text = order.TimeDelivered.ToString(), Style = Styles.StandardFontLabelBold, StyleId = "lblDeliveredValue"});
			}
			else if(order.StatusName != "On Time")
			{
				(main.Children[2] as StackLayout).Children.Add(new Label{Text = "Status: ", Style = Styles.StandardFontLabel, HorizontalOptions = LayoutOptions.Start, StyleId = "lblStatus"});
				(main.Children[2] as StackLayout).Children.Add(new VELNENIXBoldLabel{ Text = order.StatusName.ToUpper(), Style = Styles.StandardFontLabelBold, StyleId = "lblStatusValue" });
			}
			else
			{
				(main.Children[2] as StackLayout).Children.Add(new Label{Text = "Estimated On: ", Style = Styles.StandardFontLabel, HorizontalOptions = LayoutOptions.Start, StyleId = "lblEstimated" });
				(main.Children[2] as StackLayout).Children.Add(new VELNENIXBoldLabel{ Text = order.CollectionDate.ToString(), Style = Styles.StandardFontLabelBold, StyleId = "lblEstimatedValue"});
			}


			layout.Children.Add(main);

			// The button goes into main after the status row, so it stays inside the padded block
			// above the separator.
			if (order.RequestReview)
			{
				var reviewStackLayout = new StackLayout
				{
					Padding = new Thickness(0, 10, 0, 0)
				};

				var rateBtn = new VELNENIXCurvedButton
				{
					Text = "Rate this order",
					Style = Styles.OrangeBackgroundButtonStyle,
					StyleId = "btnReview",
					WidthRequest = 150,
					MinimumWidthRequest = 150,
					HorizontalOptions = LayoutOptions.Start
				};

				// The lambda captures this iteration's order, so each button opens the rating page
				// for its own journey.
				rateBtn.Clicked += (sender, e) => 
				{
					OnRateButtonClicked(order.JourneyId);
				};

				reviewStackLayout.Children.Add(rateBtn);
				main.Children.Add(reviewStackLayout);
			}

			// bottom most seperator
			layout.Children.Add(new BoxView
			{
				BackgroundColor = Colours.CellSeparatorColour,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = 1
			});

			return layout;
		}

		void OnRateButtonClicked (int journeyId)
		{
			Navigation.PushAsync (new RateUsPage (journeyId, false));
		}

		public void OnDisappearing (Object sender, EventArgs e)
		{
			// Forces a full collection followed by a generation-0 collection.
			System.GC.Collect ();
			System.GC.Collect (0);
		}
	}
}
