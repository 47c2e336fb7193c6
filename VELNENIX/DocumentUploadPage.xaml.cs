/*
 * Builds a modal page where a client photographs the documents that a journey asks for, then sends
 * them in one upload. The constructor wraps the journey detail in a PhotoSelectViewModel and
 * stacks a title bar, an introduction and a list of document rows. Tapping a row calls
 * TakePicture, which shrinks the photo, stores it as base64 in ViewModel.Uploads and enables the
 * shared upload button. The upload button's handler, the cancel bar and the hardware back button
 * all read Uploads to decide whether leaving needs confirmation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using XLabs.Platform.Device;
using XLabs.Platform.Services.Media;
using static Plugin.Permissions.CrossPermissions;
using System.Net.Http;
using ApiService = ElmeVik.ApiService;

namespace VELNENIX{
	/// <summary>
	/// VELNENIX page to allow clients to upload documents for given jobs.
	/// </summary>
	public partial class DocumentUploadPage : ContentPage{
		/// <summary>
		/// Filled from the XLabs resolver on each new photo, not when the page is built.
		/// </summary>
		IMediaPicker _mediaPicker;
		IDevice _device;

		/// <summary>
		/// Every layout method and handler reads journey data and uploads through this cast, so it
		/// is null until the constructor sets BindingContext.
		/// </summary>
		PhotoSelectViewModel ViewModel{
			get {return BindingContext as PhotoSelectViewModel;}
		}

		public void OnDisappearing(object sender, EventArgs e){
			GC.Collect();
			GC.Collect(0);
		}

		/// <summary>
		/// One instance shared by the page: TakePicture enables and recolours it after each photo,
		/// and its Clicked handler disables it after a successful upload.
		/// </summary>
		Button btnUpload = new VELNENIXCurvedButton{
			StyleId = "uploadButton",
			Image = "upload.png",
			Text = Strings.UploadDocuments,
			BackgroundColor = Colours.AlternateBackgroundColour,
			BorderColor = Colours.ButtonShadowColour,
			TextColor = Colours.ButtonTextColour,
			BorderWidth = 1
		};

/// <summary>
/// Initializes new instance of <see cref="DocumentUploadPage"/> with specified journey detail.
/// </summary>
/// <param name="detail">Detail of current journey.</param>
		public DocumentUploadPage(ApiService.JourneyDetail detail){
			Settings.ActivePage = CurrentPageEnum.Undefined;

			// Must come before the layout calls below, which all read ViewModel; Uploads is set to
			// an empty list so the back button and cancel bar can count it before any photo is
			// taken.
			BindingContext = new PhotoSelectViewModel(detail);
			ViewModel.Uploads = new List<Upload>();

			InitializeComponent();

			StackLayout PageLayout = new StackLayout{
				BackgroundColor = Colours.BackgroundColour,
				Spacing = 0
			};

			PageLayout.Children.Add(TitleLayout());

			StackLayout CentralLayout = new StackLayout {				
				StyleId = "photoUploadStackLayout",
				Spacing = 0
			};

			StackLayout MainLayout = new StackLayout{
				BackgroundColor = Colours.AlternateBackgroundColour,
				Padding = new Thickness(0)
			};

			MainLayout.Children.Add(IntroductionLayout());
			MainLayout.Children.Add(UploadItemsLayout());

			CentralLayout.Children.Add(MainLayout);

			ScrollView PageScrollView = new ScrollView();
			PageScrollView.Content = CentralLayout;
			PageLayout.Children.Add(PageScrollView);

			Content = PageLayout;

		}

		/// <summary>
		/// Completed documents are listed first, then outstanding ones; currentDocNo keeps counting
		/// across both loops, so with two completed and one outstanding document the outstanding
		/// row's hidden button reads "Document 3".
		/// </summary>
		View UploadItemsLayout(){
			StackLayout ChildMainLayout = new StackLayout {
					BackgroundColor = Colours.BackgroundColour,
					VerticalOptions = LayoutOptions.FillAndExpand
			};

			ChildMainLayout.Children.Add(new BoxView{ Color = Colours.CellSeparatorAlternateColour, HeightRequest = 0.5 });

			StackLayout ChildLayout = new StackLayout{
				Padding = new Thickness(20),
				BackgroundColor = Colours.BackgroundColour
			};

			int currentDocNo = 1;

			foreach(ApiService.JourneyAction completedAction in ViewModel.JourneyDetail.CompletedActions)
			{
				// Only document-image actions get a row; a completed action is reuploadable only
				// while an action with the same AdditionalInfo is still in Actions.
				if(completedAction.ActionType == (int)ApiService.JourneyActionType.DocumentImageUpload)
				{
					// match is only compared with null; rows are matched on AdditionalInfo, not on
					// any ID.
					ApiService.JourneyAction match = ViewModel.JourneyDetail.Actions.Where(a => a.AdditionalInfo == completedAction.AdditionalInfo).FirstOrDefault();

					StackLayout UploadItemLayout = new StackLayout {
						Orientation = StackOrientation.Horizontal,
						StyleId = completedAction.AdditionalInfo + "StackLayout",
						Spacing = 20
					};

					Image labelTick = new Image() 
					{ 
						StyleId = completedAction.AdditionalInfo + "Tick",
						HorizontalOptions = LayoutOptions.Start,
						WidthRequest = 35, 
						HeightRequest = 35,
					};

					labelTick.Source = "tick.png";

					UploadItemLayout.Children.Add(labelTick);

					// With no matching open action the row gets no tap recognizer, so it cannot
					// start the camera.
					if (match == null){
						//If the document has already been uploaded, show user can't upload again
						Label label = new Label
						{
							Text = completedAction.AdditionalInfo + " Completed",
							StyleId = completedAction.AdditionalInfo + "Label",
							HorizontalOptions = LayoutOptions.StartAndExpand,
							Style = Styles.StandardFontLabelBold,
							VerticalOptions = LayoutOptions.Center,
							TextColor = Colours.mainFontColour
						};

						Image img = new Image() { Source = "greyCamera.png" };

						UploadItemLayout.Children.Add(label);
						UploadItemLayout.Children.Add(img);
					}else{
						Label label = new Label
						{
							Text = "Reupload " + completedAction.AdditionalInfo,
							StyleId = completedAction.AdditionalInfo + "Label",
							HorizontalOptions = LayoutOptions.StartAndExpand,
							Style = Styles.StandardFontLabelBold,
							VerticalOptions = LayoutOptions.Center,
							TextColor = Colours.mainFontColour
						};

						Image img = new Image() { Source = "blueCamera.png" };

						// The same hidden button and tap as an outstanding row's, so the photo replaces this document.
						Button btn = new Button{
							Text = "Document " + currentDocNo,
							StyleId = completedAction.AdditionalInfo + "Button",
							IsVisible = false
						};

						var tap = new TapGestureRecognizer();
						tap.Tapped += async (sender, e) =>
						{
							// labelTick is passed as the tick image, so after a new photo it is
							// set to tick.png again, which it already shows.
							await TakePicture(btn, labelTick, img);
						};

						UploadItemLayout.GestureRecognizers.Add(tap);
						UploadItemLayout.Children.Add(label);
						UploadItemLayout.Children.Add(img);
					}

					ChildLayout.Children.Add(new BoxView { BackgroundColor = Colours.CellSeparatorColour, HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 1 });
					ChildLayout.Children.Add(UploadItemLayout);
					ChildLayout.Children.Add(new BoxView{ BackgroundColor = Colours.CellSeparatorColour, HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 1 });

					currentDocNo ++;
				}

			}

			foreach (ApiService.JourneyAction journeyAction in ViewModel.JourneyDetail.Actions)
			{
				//Check if the upload matches an image that has already been taken
				if (journeyAction.ActionType == (int)ApiService.JourneyActionType.DocumentImageUpload && ViewModel.JourneyDetail.CompletedActions.Where(a => a.AdditionalInfo == journeyAction.AdditionalInfo).FirstOrDefault() == null)
				{
					StackLayout UploadItemLayout = new StackLayout {
						Orientation = StackOrientation.Horizontal,
						StyleId = journeyAction.AdditionalInfo + "StackLayout",
						Spacing = 20
					};

					Image tickImg = new Image() 
					{ 
						StyleId = journeyAction.AdditionalInfo + "Circle",
						HorizontalOptions = LayoutOptions.Start,
						WidthRequest = 35, 
						HeightRequest = 35,
					};

					tickImg.Source = "circle.png";

					Label label = new Label
					{
						Text = journeyAction.AdditionalInfo,
						StyleId = journeyAction.AdditionalInfo + "Label",
						HorizontalOptions = LayoutOptions.StartAndExpand,
						Style = Styles.StandardFontLabelBold,
						VerticalOptions = LayoutOptions.Center,
						TextColor = Colours.mainFontColour
					};

					// Never shown; its Text tracks whether this row already holds a photo, and its
					// StyleId carries the key that TakePicture turns into the upload ID.
					Button btn = new Button{
						Text = "Document " + currentDocNo,
						StyleId = journeyAction.AdditionalInfo + "Button",
						IsVisible = false
					};

					// The camera icon goes grey after a photo is taken.
					Image cameraImg = new Image() { Source = "blueCamera.png", StyleId = journeyAction.AdditionalInfo + "Image" };

					var tap = new TapGestureRecognizer();
					// The recognizer sits on the whole row, so a tap on the circle, the label or
					// the camera icon starts the same capture.
					tap.Tapped += async (sender, e) =>
					{
						await TakePicture(btn, tickImg, cameraImg);
					};

					UploadItemLayout.GestureRecognizers.Add(tap);
					UploadItemLayout.Children.Add(tickImg);
					UploadItemLayout.Children.Add(label);
					UploadItemLayout.Children.Add(cameraImg);

					ChildLayout.Children.Add(new BoxView { BackgroundColor = Colours.CellSeparatorColour, HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 1 });
					ChildLayout.Children.Add(UploadItemLayout);
					ChildLayout.Children.Add(new BoxView{ BackgroundColor = Colours.CellSeparatorColour, HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 1 });

					currentDocNo ++;
				}
			}

			StackLayout WifiLayout = new StackLayout {
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Orientation = StackOrientation.Vertical,
				Padding = new Thickness (30, 0)
			};

			WifiLayout.Children.Add(
				new Image
				{
					Source = "info.png",
					HorizontalOptions = LayoutOptions.Center,
					Aspect = Aspect.AspectFit
				}
			);

			WifiLayout.Children.Add(
				new Label()
				{
					Text = Strings.UseWifiText,
					HorizontalOptions = LayoutOptions.Center,
					HorizontalTextAlignment = TextAlignment.Center,
					Style = Styles.StandardFontLabel
				}
			);

			ChildLayout.Children.Add(WifiLayout);

			// Attached here rather than in the constructor; UploadItemsLayout is called once per
			// page, so the handler is added once.
			btnUpload.Clicked += async (sender, e) => {
				if (await ViewModel.ExecuteUploadDocumentsCommand()){
					// Marking every upload as sent lets the cancel bar and back button leave
					// without the unsent-images prompt.
					foreach(Upload u in ViewModel.Uploads){
						u.Uploaded = true;
					}
					btnUpload.BackgroundColor = Colours.AlternateBackgroundColour;
					btnUpload.IsEnabled = false;
					await Navigation.PopModalAsync();
				}
			};

			// Stays disabled until TakePicture adds the first photo.
			btnUpload.IsEnabled = false;

			StackLayout UploadButtonStackLayout = new StackLayout { Padding=new Thickness(30, 40) };			
			UploadButtonStackLayout.Children.Add(btnUpload);
			ChildLayout.Children.Add(UploadButtonStackLayout);
			ChildMainLayout.Children.Add(ChildLayout);

			return ChildMainLayout;
		}

		View IntroductionLayout(){
			StackLayout MainLayout = new StackLayout{
				BackgroundColor = Colours.AlternateBackgroundColour
			};

			StackLayout IntroductionLayout = new StackLayout {
				Padding = new Thickness(20),
				Spacing = 20
			};

			var lblTitle = new VELNENIXBoldLabel()
			{
				StyleId = "lblTitle",
				Style = Styles.StandardFontLabelBold,
				HorizontalTextAlignment = TextAlignment.Center
			};

			IntroductionLayout.Children.Add(lblTitle);

			// Any document-image action, whether new or completed, makes the page list every one
			// with its name in bold and its Guidelines text below.
			if (ViewModel.JourneyDetail.Actions.Where(j => j.ActionType == (int)ApiService.JourneyActionType.DocumentImageUpload).Count() > 0){
				lblTitle.Text = "Please Photograph Your Documents";

				foreach (ApiService.JourneyAction uploadAction in ViewModel.JourneyDetail.Actions.Where(j => j.ActionType == (int)ApiService.JourneyActionType.DocumentImageUpload))
				{
					StackLayout UploadActionLayout = new StackLayout
					{ 
						Spacing = 5
					};

					UploadActionLayout.Children.Add(new VELNENIXBoldLabel
						{
							Style = Styles.StandardFontLabelBold,
							HorizontalTextAlignment = TextAlignment.Start,
							Text = uploadAction.AdditionalInfo
						}
					);

					UploadActionLayout.Children.Add(
						new Label
						{
							Style = Styles.StandardFontLabel,
							HorizontalTextAlignment = TextAlignment.Start,
							Text = uploadAction.Guidelines
						}
					);
					IntroductionLayout.Children.Add(UploadActionLayout);
				}

			}else{
				Label lblDescription = new Label
				{
					StyleId = "lblDescription",
					Style = Styles.StandardFontLabel,
					HorizontalTextAlignment = TextAlignment.Center
				};

				// Shown only when Actions holds no document-image action at all.
				lblTitle.Text = "You have already uploaded your documents";
				lblDescription.Text = "All documents have been submitted";
				IntroductionLayout.Children.Add(lblDescription);
			}

			MainLayout.Children.Add(IntroductionLayout);

			return MainLayout;
		}

		View TitleLayout()
		{

			var ChildLayout = new StackLayout
			{
				BackgroundColor = Colours.ElmeVikBlue,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal
			};

			// Non-Android platforms get 30 instead of 10 of top padding.
			if (Device.OS == TargetPlatform.Android)
			{
				ChildLayout.Padding = new Thickness (20, 10);
			}else{
				ChildLayout.Padding = new Thickness (20, 30, 20, 10);
			}

			var cancelImg = new Image
			{
				Source = ImageSource.FromFile("xicon.png"),
				HorizontalOptions = LayoutOptions.Start
			};

			// The recognizer is on the whole bar, so a tap on the icon or the label both cancel.
			var tap = new TapGestureRecognizer();
			tap.Tapped += async (sender, e) =>
			{
				// Asks first only while some photo has Uploaded false; after a successful upload,
				// or before any photo, the page closes at once.
				if(ViewModel.Uploads.Where(u => !u.Uploaded).Count() > 0){
					Device.BeginInvokeOnMainThread(async () => {
						bool answer = await DisplayAlert("Go Back", "Are you sure you want leave this screen? Images taken have not yet been updated", "Yes", "No");
						if(answer){
							await Navigation.PopModalAsync();
						}
					});
				}else{
					await Navigation.PopModalAsync();
				}
			};

			ChildLayout.GestureRecognizers.Add(tap);
			ChildLayout.Children.Add(cancelImg);

			ChildLayout.Children.Add(
				new Label()
				{
					Text = Strings.Cancel,
					Style = Styles.TitleFontLabelWhite,
					HorizontalOptions = LayoutOptions.StartAndExpand
				}
			);
			return ChildLayout;
		}

		/// <summary>
		/// Returns the captured media, or null when the row already shows "View" or when any step
		/// throws.
		/// </summary>
		async Task<MediaFile> TakePicture(Button btn, Image tickImg, Image cameraLogo)
		{
			try{
				// Permission is checked and requested only on Android.
				if(Device.OS == TargetPlatform.Android){						
					var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
					if (status != PermissionStatus.Granted)
					{
						if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Camera))
						{
							await DisplayAlert("Need Camera Access", "ElmeVik needs access to the Camera", "OK");
						}

						var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera });
						status = results[Permission.Camera];
					}
				}

				// Every row writes its preview into this one image, and each Upload keeps its own
				// Source copied from it.
				var cameraImage = uploadImage;
				string base64 = "";

				//If a picture has not yet taken, and therefore the 'take picture' button has not be changed to the 'view' button
				if (btn.Text != "View") {                        
					_device = XLabs.Ioc.Resolver.Resolve<IDevice>();
					// Falls back to the device's own picker when the resolver gives no
					// IMediaPicker.
					_mediaPicker = XLabs.Ioc.Resolver.Resolve<IMediaPicker>() ?? _device.MediaPicker;

					CameraMediaStorageOptions options = new CameraMediaStorageOptions { DefaultCamera = CameraDevice.Rear, PercentQuality = 100, MaxPixelDimension = 1024 };

					options.VerifyOptions();
					var media = await _mediaPicker.TakePhotoAsync(options);

					using (var memoryStream = new MemoryStream())
					{
						// The whole photo is copied into memory before the temp file is deleted
						// below.
						using (var source = media.Source) source.CopyTo(memoryStream);
						memoryStream.Position = 0;

						var resized = memoryStream.ToArray();

						// The 1024-pixel capture limit is followed by a platform IResizeImage pass
						// with 800 and 600 as the size arguments; the base64 text and the preview
						// both come from the resized bytes.
						resized = DependencyService.Get<IResizeImage>().ResizeImage(resized, 800f, 600f);

						base64 = Convert.ToBase64String (resized);

						// The lambda makes a fresh MemoryStream over the same array each time the
						// image source is read.
						cameraImage.Source = ImageSource.FromStream(() => new MemoryStream(resized));
					}

					DependencyService.Get<ISaveLoad>().DeleteFile(media.Path);
					btn.Text = "View";

					// The ID is built from the row's StyleId with "Button" removed, so
					// AdditionalInfo "Passport" gives "img_Passport".
					Upload existingUpload = ViewModel.Uploads.Where(i => i.ID == "img_" + btn.StyleId.Replace("Button", "")).FirstOrDefault();

					// Removing an upload with the same ID keeps one upload per document.
					if (existingUpload != null){
						ViewModel.Uploads.Remove(existingUpload);
					}

					Upload upload = new Upload();
					upload.ID = "img_" + btn.StyleId.Replace("Button", "");
					upload.ImageBase64 = base64;
					upload.Source = cameraImage.Source;
					// An unsent photo makes leaving the page ask for confirmation.
					upload.Uploaded = false;

					ViewModel.Uploads.Add(upload);
					btnUpload.BackgroundColor = Colours.ButtonBackgroundColour;
					btnUpload.IsEnabled = true;
					tickImg.Source="tick.png";
					cameraLogo.Source="greyCamera.png";

					return media;
				}

			}catch(Exception e){
				// Errors are reported through Xamarin.Insights and shown in an alert, so the tap
				// handler sees null rather than an exception.
				Xamarin.Insights.Report(e);
				await DisplayAlert("Error", e.Message, "OK");
			}

			return null;
		}

		protected override bool OnBackButtonPressed(){
			// Same rule as the cancel bar: ask only while some photo has not been uploaded.
			if (ViewModel.Uploads.Where(u => !u.Uploaded).Count() > 0){
				Device.BeginInvokeOnMainThread(async () => {
					bool answer = await DisplayAlert("Go Back", "Are you sure you want leave this screen? Images taken have not yet been updated", "Yes", "No");
					if(answer){
						await Navigation.PopModalAsync();
					}
				});
			}else{
				Navigation.PopModalAsync();
			}
			// Returning true stops the system's default back action, so the page leaves only
			// through the PopModalAsync calls above.
			return true;
		}
	}
}
