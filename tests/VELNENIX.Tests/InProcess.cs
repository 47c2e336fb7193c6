// For the rule tests that call the app's classes in this process: the headless platform set up once,
// with a data folder of its own. The app's statics (AccountService.Instance, Settings, Keys) are
// process-wide, so those tests share the collection below and run one at a time.
using System;
using System.IO;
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
    }
}
