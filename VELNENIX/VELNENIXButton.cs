/*
 * Adds no members to the Xamarin.Forms Button; only the type differs.
 */
using Xamarin.Forms;

namespace VELNENIX
{
	public class VELNENIXButton : Button
	{
	}
}
