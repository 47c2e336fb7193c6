/*
 * A Label whose constructor makes its text bold.
 */
using Xamarin.Forms;

namespace VELNENIX
{
	public class VELNENIXBoldLabel : Label
	{
		public VELNENIXBoldLabel ()
		{
			FontAttributes = FontAttributes.Bold;
		}
	}
}
