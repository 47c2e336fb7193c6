/*
 * A platform hook whose single Get call returns a base URL string.
 */
namespace VELNENIX
{
    public interface IBaseUrl
    {
        string Get();
    }
}
