/*
 * Returns the plugin's current connection state as an already completed task.
 */
using System.Threading.Tasks;
using Plugin.Connectivity;

namespace VELNENIX
{
	public static class ConnectivityService
	{
		public static Task<bool> IsConnected()
		{
			return Task.FromResult(CrossConnectivity.Current.IsConnected);
		}
	}
}
