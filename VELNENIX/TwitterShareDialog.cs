/*
 * A content page that only sets its title.
 */
using Xamarin.Forms;
using System.Net.Http;
using ElmeVik.ApiService;

namespace VELNENIX
{
    public class TwitterShareDialog : ContentPage
    {

        public TwitterShareDialog()
		{
			Title = "Share on Twitter";
		}
    }
}
