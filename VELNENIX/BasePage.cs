/*
 * A ContentPage subclass with no members of its own; other pages can derive from it.
 */
using Xamarin.Forms;

namespace VELNENIX
{
	public class BasePage : ContentPage
	{
	}
}
