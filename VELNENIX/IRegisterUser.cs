/*
 * A platform hook that registers a user from one parameter string and returns a string.
 */
namespace VELNENIX
{
    public interface IRegisterUser
    {
        string RegisterUser(string parms_str);
    }
}
