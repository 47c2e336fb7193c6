/*
 * A platform hook that starts a phone call to the given number string.
 */
namespace VELNENIX
{
    public interface IDialCall
    {
        void Dial(string number);
    }
}
