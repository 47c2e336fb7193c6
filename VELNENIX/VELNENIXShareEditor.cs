using Xamarin.Forms;

namespace VELNENIX
{
	/// <summary>
	/// The share popups put Styles.StandardVELNENIXEntryStyle on it. Its setters (background and
	/// text colour) are shared with Editor, so only a type warning is logged.
	/// </summary>
	public class VELNENIXShareEditor : Editor
	{
	}
}
