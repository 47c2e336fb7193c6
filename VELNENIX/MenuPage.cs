/*
 * Grey menu page whose only content is a MenuListView inside a zero-spacing StackLayout, with the
 * list exposed through the Menu property.
 */
using Xamarin.Forms;

namespace VELNENIX {
    public class MenuPage : ContentPage {
        public ListView Menu { get; set; }

        public MenuPage() {
            Icon = "menu.png";
            Title = " ";
            BackgroundColor = Color.FromHex("575757");

            Menu = new MenuListView();

            var menuLayout = new StackLayout {Spacing = 0};
            menuLayout.Children.Add(Menu);

            Content = menuLayout;
        }
    }
}
