/*
 * Extends ImageCell with an integer ImageHeight held as a bindable property, so bindings and
 * styles can set it.
 */
using Xamarin.Forms;

namespace VELNENIX
{
    public class VELNENIXImageCell : ImageCell
    {
        /// <summary>
        /// Cells that never set ImageHeight report 40.
        /// </summary>
        public static readonly BindableProperty ImageHeightProperty = BindableProperty.Create<VELNENIXImageCell, int>(m => m.ImageHeight,
                                   defaultValue: 40);

        public int ImageHeight
        {
            set {SetValue(ImageHeightProperty , value);}
            get {return (int)GetValue(ImageHeightProperty);}
        }
    }

}
