/*
 * Thin static wrappers that pass loading, success and error messages to the UserDialogs singleton;
 * HideLoading closes what ShowLoading opened.
 */
using Acr.UserDialogs;

namespace VELNENIX
{
	public static class DialogService
	{
		public static void ShowLoading(string title)
		{
			UserDialogs.Instance.ShowLoading(title);
		}

		public static void HideLoading()
		{
			UserDialogs.Instance.HideLoading();
		}

		public static void ShowSuccess(string message)
		{
			UserDialogs.Instance.ShowSuccess(message);
		}

		public static void ShowError(string message)
		{
			UserDialogs.Instance.ShowError(message);
		}
	}
}
