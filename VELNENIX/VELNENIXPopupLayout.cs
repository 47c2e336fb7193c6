/*
 * Adds no members to the XLabs PopupLayout; only the type differs.
 */
namespace VELNENIX
{
	public class VELNENIXPopupLayout : XLabs.Forms.Controls.PopupLayout
	{
	}
}
