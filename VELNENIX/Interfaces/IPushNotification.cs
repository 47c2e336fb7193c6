/*
 * A platform hook that returns the device's push notification token as a string.
 */
namespace VELNENIX.Interfaces
{
    public interface IPushNotification
    {
        string GetDeviceToken();
    }
}
