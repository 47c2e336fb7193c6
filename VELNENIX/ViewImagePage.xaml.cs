/*
 * Shows a given image on a page titled Upload Images. The constructor copies the image's source
 * into a new Image inside a padded StackLayout and makes that layout the page content. On Android
 * it also sets a transparent title icon, rotates the image a quarter turn and adds a 30-unit
 * spacer.
 */
using Xamarin.Forms;
using XLabs.Forms.Controls;
using XLabs.Platform.Services.Media;
using XLabs.Ioc;
using ElmeVik.ApiService;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms.Xaml;

namespace VELNENIX
{
    public partial class ViewImagePage : ContentPage
    {
        public ViewImagePage(Image image)
        {
            Settings.ActivePage = CurrentPageEnum.Undefined;
			Title = "Upload Images";

            // Populate UI controls
            InitializeComponent ();

            // Hide and show components as per form factor.
            StackLayout layout = new StackLayout
            {
                BackgroundColor = Colours.BackgroundColour,
                Padding = new Thickness(20.0),
            };

            var imageView = new Image
            {
                Source = image.Source
            };

            if (Device.OS == TargetPlatform.Android)
            {
                NavigationPage.SetTitleIcon(this, "transparent.png");
                imageView.Rotation = 90.0;
                // The spacer is added before the image, so it sits above the image.
                layout.Children.Add(new BoxView { HeightRequest = 30.0, Color = Colours.BackgroundColour});
            }
           
            layout.Children.Add(imageView);
            Content = layout;
        }
    }
}
