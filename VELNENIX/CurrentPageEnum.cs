/*
 * Lists the app's pages, with Undefined (zero) meaning no tracked page.
 */
namespace VELNENIX
{
    public enum CurrentPageEnum
    {
        Undefined = 0,
        Home = 1,
        ShareUs = 2,
        ViewOrder = 3,
        ViewSite = 4,
        HomeDetailPage = 5,
    }
}
