/*
 * Wraps one page, fixed at construction, so it can travel with navigation.
 */
using Xamarin.Forms;

namespace VELNENIX
{
    public class NativeNavigationArgs
    {
        public Page Page { get; private set; }
        public NativeNavigationArgs(Page page)
        {
            Page = page;
        }
    }
}
