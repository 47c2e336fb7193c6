/*
 * A WebView subclass whose constructor only calls the base constructor.
 */
using Xamarin.Forms;

namespace VELNENIX
{
    public class BaseUrlWebView : WebView
    {
        public BaseUrlWebView()
            : base()
        {

        }
    }
}
