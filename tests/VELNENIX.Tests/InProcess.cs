// For the rule tests that call the app's classes in this process: the headless platform set up once,
// with a data folder of its own. The app's statics (AccountService.Instance, Settings, Keys) are
// process-wide, so those tests share the collection below and run one at a time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xunit;

namespace VELNENIX.Tests
{
    [CollectionDefinition(InProcess.Collection)]
    public class InProcessCollection { }

    public static class InProcess
    {
        public const string Collection = "App in-process";
        static readonly object Sync = new object();
        static bool ready;

        public static void Init()
        {
            lock (Sync)
            {
                if (ready) return;
                Environment.SetEnvironmentVariable("VELNENIX_DATA", Directory.CreateTempSubdirectory("velnenix-unit-").FullName);
                Headless.Platform.Init();
                ready = true;
            }
        }

        /// <summary>The dialogs <paramref name="command"/> shows, recorded in place of the text screen's while it runs.</summary>
        public static async Task<List<string>> Shown(Func<Task> command)
        {
            var dialogs = new Dialogs();
            var before = UserDialogs.Instance;
            UserDialogs.Instance = dialogs;
            try { await command(); }
            finally { UserDialogs.Instance = before; }
            return dialogs.Shown;
        }

        sealed class Dialogs : IUserDialogs
        {
            public readonly List<string> Shown = new List<string>();
            public void ShowLoading(string title) => Shown.Add("[loading] " + title);
            public void HideLoading() => Shown.Add("[loading done]");
            public void ShowSuccess(string message) => Shown.Add("[success] " + message);
            public void ShowError(string message) => Shown.Add("[error] " + message);
        }
    }
}
