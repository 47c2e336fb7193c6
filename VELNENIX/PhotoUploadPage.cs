/*
 * Builds a modal page for photographing a journey's bags and sending the photos through the page's
 * view model. The constructor sets a PhotoSelectViewModel as binding context, and every layout
 * builder and handler reads its JourneyDetail and Uploads list through the ViewModel property.
 * Tapping a pending bag row calls TakePicture, which captures, resizes and Base64-encodes a photo,
 * stores it as an Upload and enables the shared upload button. That button's handler sends the
 * uploads and marks them uploaded. The close header and the hardware back button ask for
 * confirmation only while some Upload is not yet marked uploaded.
 */
using ElmeVik.ApiService;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin;
using Xamarin.Forms;
using XLabs.Ioc;
using XLabs.Platform.Device;
using XLabs.Platform.Services.Media;
using System.IO;

namespace VELNENIX
{
	public partial class PhotoUploadPage : ContentPage
	{
		IMediaPicker _mediaPicker;
		IDevice _device;

        private PhotoSelectViewModel ViewModel
        {
            // Returns null when BindingContext is not a PhotoSelectViewModel, so it is only usable
            // after the constructor assigns the context.
            get { return BindingContext as PhotoSelectViewModel; }
        }

        public void OnDisappearing(object sender, EventArgs e)
        {
            // Forces a full collection and then a generation-0 collection.
            GC.Collect();
            GC.Collect(0);
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this button exists before
        /// UploadItemsLayout wires its Clicked handler and disables it.
        /// </summary>
        Button btnUpload = new VELNENIXCurvedButton
        {
            StyleId = "uploadButton",
            Image = "upload.png",
            Text = Strings.UploadPhotos,
            BackgroundColor = Colours.AlternateBackgroundColour,
            TextColor = Colours.ButtonTextColour
        };

		public PhotoUploadPage(JourneyDetail detail)
		{
			// The binding context and the empty Uploads list must be in place before the layout
			// builders run: they read ViewModel.JourneyDetail, and the tap and back handlers query
			// ViewModel.Uploads.
			Settings.ActivePage = CurrentPageEnum.Undefined;
            BindingContext = new PhotoSelectViewModel(detail);
            ViewModel.Uploads = new List<Upload>();
			InitializeComponent();

			StackLayout mainLayout = new StackLayout
			{
				StyleId = "photoUploadStackLayout",
				Spacing = 0
			};

			//Grey Area Layout

			StackLayout greyLayout = new StackLayout
			{
				BackgroundColor = Colours.AlternateBackgroundColour,
				Padding = new Thickness(0),
			};

			greyLayout.Children.Add(IntroductionLayout());
			greyLayout.Children.Add(UploadItemsLayout());
			mainLayout.Children.Add(greyLayout);

			ScrollView scrollView = new ScrollView
			{
				Content = mainLayout
			};

			StackLayout layout = new StackLayout
			{
				BackgroundColor = Colours.BackgroundColour,
				Spacing = 0
			};

			layout.Children.Add(TitleLayout());
			layout.Children.Add(scrollView);

			Content = layout;
		}

		/// <summary>
		/// Builds one row per bag-upload action: completed actions first, then pending ones,
		/// followed by a Wi-Fi note and the upload button.
		/// </summary>
		View UploadItemsLayout()
		{
			StackLayout layout = new StackLayout
			{
				BackgroundColor = Colours.BackgroundColour,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			layout.Children.Add(new BoxView { Color = Colours.CellSeparatorAlternateColour, HeightRequest = 0.5 });

			StackLayout mainStackLayout = new StackLayout
			{
				Padding = new Thickness(20),
				BackgroundColor = Colours.BackgroundColour
			};
			// A single counter numbers both loops, so with two completed bag actions and one
			// pending, the rows read "Bag 1 Completed", "Bag 2 Completed" and "Bag 3".
			int count = 1;
			foreach (JourneyAction item in ViewModel.JourneyDetail.CompletedActions)
			{
				// Only BagImageUpload actions get rows; other action types are skipped without
				// consuming a number.
				if (item.ActionType == (int)JourneyActionType.BagImageUpload)
				{
					StackLayout itemStackLayout = new StackLayout
					{
						StyleId = item.AdditionalInfo + "StackLayout",
						Orientation = StackOrientation.Horizontal,
						Spacing = 20
					};

					Image tickImg = new Image
					{
						StyleId = item.AdditionalInfo + "Tick",
						HorizontalOptions = LayoutOptions.Start,
						WidthRequest = 35,
						HeightRequest = 35,
						Source = "tick.png"
					};
					Label itemLabel = new Label
					{
						StyleId = item.AdditionalInfo + "Label",
						Text = "Bag " + count + " Completed",
						HorizontalOptions = LayoutOptions.StartAndExpand,
						Style = Styles.StandardFontLabelBold,
						VerticalOptions = LayoutOptions.Center,
						TextColor = Colours.mainFontColour
					};
					
					Image cameraImg = new Image
					{
						Source = "greyCamera.png"
					};

					itemStackLayout.Children.Add(tickImg);
					itemStackLayout.Children.Add(itemLabel);
					itemStackLayout.Children.Add(cameraImg);

					mainStackLayout.Children.Add(new BoxView { BackgroundColor = Colours.CellSeparatorColour, HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 1 });

					mainStackLayout.Children.Add(itemStackLayout);

					mainStackLayout.Children.Add(new BoxView { BackgroundColor = Colours.CellSeparatorColour, HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 1 });
					count++;
				}
			}
			foreach (JourneyAction item in ViewModel.JourneyDetail.Actions)
			{
				if (item.ActionType == (int)JourneyActionType.BagImageUpload)
				{
					StackLayout itemStackLayout = new StackLayout
					{
						StyleId = item.AdditionalInfo + "StackLayout",
						Orientation = StackOrientation.Horizontal,
						Spacing = 20
					};

					Image tickImg = new Image
					{
						StyleId = item.AdditionalInfo + "Circle",
						HorizontalOptions = LayoutOptions.Start,
						WidthRequest = 35,
						HeightRequest = 35,
						Source = "circle.png"
					};
					Label itemLabel = new Label
					{
						StyleId = item.AdditionalInfo + "Label",
						Text = "Bag " + count,
						HorizontalOptions = LayoutOptions.StartAndExpand,
						Style = Styles.StandardFontLabelBold,
						VerticalOptions = LayoutOptions.Center,
						TextColor = Colours.mainFontColour
					};
					// This button is never added to the layout. It holds per-row state: its
					// StyleId yields the upload ID, and its Text turning to "View" stops further
					// captures for that row.
					Button btn = new Button
					{
						StyleId = item.AdditionalInfo + "Button",
						Text = "Upload",
						IsVisible = false
					};

					Image cameraImg = new Image
					{
						StyleId = item.AdditionalInfo + "Image",
						Source = "blueCamera.png"
					};


					// The gesture sits on the whole row, so tapping the label, circle or camera
					// icon all start a capture.
					var tap = new TapGestureRecognizer();
					tap.Tapped += async (sender, e) =>
					{
						await TakePicture(btn, tickImg, cameraImg);
					};

					itemStackLayout.GestureRecognizers.Add(tap);

					itemStackLayout.Children.Add(tickImg);
					itemStackLayout.Children.Add(itemLabel);
					itemStackLayout.Children.Add(cameraImg);

					mainStackLayout.Children.Add(new BoxView { BackgroundColor = Colours.CellSeparatorColour, HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 1 });

					mainStackLayout.Children.Add(itemStackLayout);

					mainStackLayout.Children.Add(new BoxView { BackgroundColor = Colours.CellSeparatorColour, HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 1 });
					count++;
				}
			}

			StackLayout infoStackLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Padding = new Thickness(30, 0)
			};
			infoStackLayout.Children.Add(new Image
			{
				Source = "info.png",
				HorizontalOptions = LayoutOptions.Center,
				Aspect = Aspect.AspectFit
			});
			infoStackLayout.Children.Add(new Label
			{
				HorizontalOptions = LayoutOptions.Center,
				Text = Strings.UseWifiText,
				HorizontalTextAlignment = TextAlignment.Center,
				Style = Styles.StandardFontLabel
			});
			mainStackLayout.Children.Add(infoStackLayout);

		
			// On success, every Upload is flagged as uploaded so the close and back checks no
			// longer prompt. The button is disabled and the modal closed. A false result leaves
			// everything unchanged.
			btnUpload.Clicked += async (sender, e) =>
		   	{
     				if (await ViewModel.ExecuteUploadDocumentsCommand())
					{
						foreach (Upload item in ViewModel.Uploads)
						{
							item.Uploaded = true;
						}
						btnUpload.BackgroundColor = Colours.AlternateBackgroundColour;
						btnUpload.IsEnabled = false;
						await this.Navigation.PopModalAsync();
					}
		 	};
			// Stays disabled until TakePicture stores at least one photo and enables it.
			btnUpload.IsEnabled = false;
			StackLayout buttonStackLayout = new StackLayout
			{
				Padding = new Thickness(30,40)
			};
			buttonStackLayout.Children.Add(btnUpload);
			mainStackLayout.Children.Add(buttonStackLayout);

			layout.Children.Add(mainStackLayout);
			return layout;
		}

		View IntroductionLayout()
		{
			StackLayout layout = new StackLayout
			{
				Padding = new Thickness(20),
				Spacing = 20
			};

			var welcome = new VELNENIXBoldLabel()
			{
				StyleId = "lblTitle",
				Style = Styles.StandardFontLabelBold,
				HorizontalTextAlignment = TextAlignment.Center,
			};

			var firstPara = new Label()
			{
				StyleId = "lblDescription",
				Style = Styles.StandardFontLabel,
				HorizontalTextAlignment = TextAlignment.Center
			};

			// The heading depends on whether any pending action is a bag upload. Both branches
			// use the same description text.
			if (ViewModel.JourneyDetail.Actions.Where(j => j.ActionType == (int)JourneyActionType.BagImageUpload).Count() > 0)
			{
				welcome.Text = "Please Photograph Your Bags";
                firstPara.Text = Strings.UploadBagsText;
			}
			else
			{
				welcome.Text = "You have already uploaded your bags";
				firstPara.Text = Strings.UploadBagsText;
			}

			layout.Children.Add(welcome);
			layout.Children.Add(firstPara);

			return layout;
		}

		View TitleLayout()
		{
			StackLayout layout = new StackLayout
			{
				BackgroundColor = Colours.ElmeVikBlue,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal,
				Spacing = 10
			};

			// Android gets 10 units of padding on every side. Other platforms get 30 at the top
			// and 10 at the bottom.
			if (Device.OS == TargetPlatform.Android)
			{
				layout.Padding = new Thickness(20, 10);
			}
			else
			{
				layout.Padding = new Thickness(20, 30, 20, 10);
			}

			Image backImg = new Image
			{ 
				Source = "xicon.png",
                HorizontalOptions = LayoutOptions.Start
			};
			// The tap is attached to the whole header strip, so both the cross icon and the Cancel
			// label close the page.
			var tap = new TapGestureRecognizer();
			tap.Tapped += async (sender, e) => {
				// Confirmation is only asked while some photo has not been marked uploaded;
				// otherwise the modal pops at once.
				if (ViewModel.Uploads.Where(u => u.Uploaded == false).Count() > 0)
				{
					Device.BeginInvokeOnMainThread(async () =>
					{
						bool result = await this.DisplayAlert("Go Back", "Are you sure you want leave this screen? Images taken have not yet been updated", "Yes", "No");
						if (result)
						{
							await this.Navigation.PopModalAsync();
						}
					});

				}
				else
				{
					await this.Navigation.PopModalAsync();
				}				
			 };

			layout.GestureRecognizers.Add(tap);

			layout.Children.Add(backImg);

            Label titleLabel = new Label
            {
                Text = Strings.Cancel,
                Style = Styles.TitleFontLabelWhite
            };

            titleLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
            layout.Children.Add(titleLabel);


			return layout;
		}

		/// <summary>
		/// Returns the captured MediaFile, or null when the row already shows "View" or when any
		/// exception occurs. Exceptions are reported to Insights rather than rethrown.
		/// </summary>
		private async Task<MediaFile> TakePicture(Button btn, Image tickImg, Image cameraLogo)
		{
			try
			{
				// Only Android checks the camera permission, showing a rationale alert first when
				// the platform asks for one.
				if (Device.OS == TargetPlatform.Android)
				{
					PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
					if (status != PermissionStatus.Granted)
					{
						//Need to ask for permissions...

						if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Camera))
						{
							await DisplayAlert("Need Camera Access", "ElmeVik needs access to the Camera", "OK");
						}
				
						await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera });
					}
				}

				// The captured photo is also shown in the uploadImage view, so that view always
				// displays the most recent capture.
				var cameraImage = uploadImage;
				string base64String = "";
				if (btn.Text != "View")
				{
					_device = Resolver.Resolve<IDevice>();
					// An IMediaPicker registered with the resolver takes precedence; otherwise the
					// device's own picker is used.
					_mediaPicker = Resolver.Resolve<IMediaPicker>() ?? _device.MediaPicker;

					var options = new CameraMediaStorageOptions
					{
						DefaultCamera = CameraDevice.Rear,
						PercentQuality = 100,
						MaxPixelDimension = 1024
					};
					options.VerifyOptions();

					var mediaFile = await _mediaPicker.TakePhotoAsync(options);

					using (var memoryStream = new MemoryStream())
					{
						using (var source = mediaFile.Source) source.CopyTo(memoryStream);
						// The picker caps the longest side at 1024 pixels. The resize service then
						// converts the bytes at 800 by 600 before encoding.
						memoryStream.Position = 0;

						byte[] resized = memoryStream.ToArray();

						resized = DependencyService.Get<IResizeImage>().ResizeImage(resized, 800, 600);

						base64String = Convert.ToBase64String(resized);

						// The factory copies nothing: each call wraps the same resized array in a
						// new stream, so the image can be reloaded.
						cameraImage.Source = ImageSource.FromStream(() => new MemoryStream(resized));
					}

					// The camera's file on disk is removed once its bytes are held in memory.
					DependencyService.Get<ISaveLoad>().DeleteFile(mediaFile.Path);

					// Marking the row "View" makes later taps on this row return null without
					// opening the camera.
					btn.Text = "View";

					// IDs come from the row's AdditionalInfo: a StyleId of "bag2Button" gives
					// "img_bag2". Any earlier Upload with that ID is replaced, so each bag holds
					// at most one entry.
					Upload existing = ViewModel.Uploads.Where(i => i.ID == "img_" + btn.StyleId.Replace("Button", "")).FirstOrDefault();
					if (existing != null)
					{
						ViewModel.Uploads.Remove(existing);
					}
					Upload newUpload = new Upload
					{
						ID = "img_" + btn.StyleId.Replace("Button", ""),
						ImageBase64 = base64String,
						Source = cameraImage.Source,
						Uploaded = false
					};

					ViewModel.Uploads.Add(newUpload);
					// Any stored photo enables the upload button and turns it to the active
					// colour. The row's circle becomes a tick and its camera icon turns grey.
					btnUpload.BackgroundColor = Colours.ButtonBackgroundColour;
					btnUpload.IsEnabled = true;
					tickImg.Source = "tick.png";
					cameraLogo.Source = "greyCamera.png";

					return mediaFile;
				}

				return null;
			}
			catch (Exception ex)
			{
				Insights.Report(ex);
				return null;
			}
		}

	    /// <summary>
	    /// Always returns true so the platform does not navigate back by itself. The page pops
	    /// itself, either directly or after the user confirms leaving with photos not yet uploaded.
	    /// </summary>
	    protected override bool OnBackButtonPressed()
	    {
			if (ViewModel.Uploads.Where(u => u.Uploaded == false).Count() > 0)
			{
				Device.BeginInvokeOnMainThread(async () =>
				{
					bool result = await this.DisplayAlert("Go Back", "Are you sure you want leave this screen? Images taken have not yet been updated", "Yes", "No");
					if (result)
					{
						await this.Navigation.PopModalAsync();
					}
				});

			}
			else
			{
				this.Navigation.PopModalAsync();
			}

			return true;
	    }
    }
}
