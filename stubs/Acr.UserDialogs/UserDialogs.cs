// Stands in for Acr.UserDialogs 6.x (namespace Acr.UserDialogs), which no registry serves: the loading,
// success and error toasts, printed as lines on the text screen (Headless.Output) with the prefixes
// "[loading] ", "[loading done]", "[success] " and "[error] ".
namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        void ShowLoading(string title);
        void HideLoading();
        void ShowSuccess(string message);
        void ShowError(string message);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new TextScreenUserDialogs();
    }

    public class TextScreenUserDialogs : IUserDialogs
    {
        public void ShowLoading(string title) => Headless.Output.Line("[loading] " + title);
        public void HideLoading() => Headless.Output.Line("[loading done]");
        public void ShowSuccess(string message) => Headless.Output.Line("[success] " + message);
        public void ShowError(string message) => Headless.Output.Line("[error] " + message);
    }
}
