/*
 * Prepares the account service at startup. When it is ready to sign in, iOS logs in and other
 * platforms just wait half a second; otherwise the reasons are fetched.
 */
using System;
using System.Threading.Tasks;
using XLabs.Ioc;
using Xamarin.Forms;

namespace VELNENIX
{
  public class Setup
  {
    public static async Task Init()
    {
      if (AccountService.Instance.ReadyToSignIn)
      {
        if (Device.OS == TargetPlatform.iOS)
          await AccountService.Instance.Login();
        else
        {
          await Task.Delay(500);
        }
      }
      else
      {
        await AccountService.Instance.GetReasonsForUsingUs();
      }
      // Runs on every path, after the branch above.
      if (!AccountService.Instance.KeysSaved)
        await AccountService.Instance.GetKeys();
    }
  }
}
