/*
 * A platform hook that reports whether the device is currently connected over Wi-Fi.
 */
namespace VELNENIX
{
    public interface INetworkState
    {
        bool IsOnWifi();
    }
}
