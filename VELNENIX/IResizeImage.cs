/*
 * A platform hook that scales image bytes to a width and height and reads an image file's
 * dimensions.
 */
using Xamarin.Forms;

namespace VELNENIX
{
    public interface IResizeImage
    {
        byte[] ResizeImage(byte[] imageData, float width, float height);
        Size GetImageDimensions(string fileName);
    }
}
