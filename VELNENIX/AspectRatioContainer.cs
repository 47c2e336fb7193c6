using Xamarin.Forms;

namespace VELNENIX
{
	/// <summary>
	/// Asks for a height of its width times AspectRatio.
	/// </summary>
	public class AspectRatioContainer : ContentView
	{
		public double AspectRatio { get; set; }

		protected override SizeRequest OnMeasure (double widthConstraint, double heightConstraint)
		{
			return new SizeRequest (new Size (widthConstraint, widthConstraint * AspectRatio));
		}
	}
}
