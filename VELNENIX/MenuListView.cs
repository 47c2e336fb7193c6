/*
 * Builds the side menu list: the view fills itself from a fresh MenuListData and draws each entry
 * with CustomCell, which places an icon and then a title and binds both to that entry.
 */
using Xamarin.Forms;

namespace VELNENIX
{
	public class MenuListView : ListView
	{
        public MenuListView()
		{
			// Each view gets its own new list, so changing one menu's items leaves any other menu
			// as it is.
			ItemsSource = new MenuListData();

            BackgroundColor = Color.Transparent;

            ItemTemplate = new DataTemplate(typeof(CustomCell));
		}

        public class CustomCell : ViewCell
		{
            public CustomCell()
			{
                var nameLabel = new VELNENIXLabel
				{
					VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
					FontSize = 18
                };

                // Binding paths are plain strings matched to MenuItem property names. Renaming a
                // property without updating these paths leaves the value unset instead of causing
                // a compile error.
                nameLabel.SetBinding(Label.TextProperty, "Title");

                nameLabel.SetBinding(Label.TextColorProperty, "TextColor");

                var row = new StackLayout { Orientation = StackOrientation.Horizontal };
                row.VerticalOptions = LayoutOptions.Center;
				row.Padding = new Thickness(20, 0, 0, 0);
                var image = new Image();
                image.SetBinding(Image.SourceProperty, "IconSource");

				var innerStack = new StackLayout { Padding = new Thickness(0, 0, 10, 0), VerticalOptions = LayoutOptions.Center };

				innerStack.Children.Add(image);

				row.Children.Add(innerStack);

				row.Children.Add(nameLabel);

                View = row;
			}
		}
	}
}
