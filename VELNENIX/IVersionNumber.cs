/*
 * A platform hook that returns the app's version number as a string.
 */
namespace VELNENIX
{
    public interface IVersionNumber
    {
        string GetVersionNumber();
    }
}
