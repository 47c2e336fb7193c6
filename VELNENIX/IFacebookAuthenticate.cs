/*
 * A platform hook that starts Facebook authentication, taking no arguments and returning nothing.
 */
namespace VELNENIX
{
    public interface IFacebookAuthenticate
    {
        void Authenticate();
    }
}
