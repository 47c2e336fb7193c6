/*
 * Adds no members to the XLabs CheckBox; only the type differs.
 */
namespace VELNENIX
{
	public class VELNENIXCheckBox : XLabs.Forms.Controls.CheckBox
	{
	}
}
