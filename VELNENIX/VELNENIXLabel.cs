/*
 * Adds no members to the Xamarin.Forms Label; only the type differs.
 */
using Xamarin.Forms;

namespace VELNENIX
{
	public class VELNENIXLabel : Label
	{
	}
}
