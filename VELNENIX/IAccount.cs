/*
 * A platform hook that checks for, or deletes, credentials stored under an app name.
 */
namespace VELNENIX
{
    public interface IAccount
    {
        void DeleteCredentials(string appName);
        bool FindCredentials(string appName);
    }
}
