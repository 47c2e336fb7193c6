/*
 * Client platform of a registering device, sent with RegisterRequest.
 */
namespace ElmeVik.ApiService
{
    public enum MobileOS
    {
        IOS = 1,
        Android = 2,
        Windows = 3
    }
}
