/*
 * Adds no members to the Xamarin.Forms Entry; only the type differs.
 */
using Xamarin.Forms;

namespace VELNENIX
{
	public class VELNENIXEntry : Entry
	{
	}
}
