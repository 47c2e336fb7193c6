// The job-test harness: starts the server stand-in in-process and the app as a user starts it, a fresh
// head process (VELNENIX.Desktop) whose text screen it drives through standard input and reads on
// standard output.
//
//   await using var server = await Head.StartServerAsync();            // default seed, or a data file
//   await using var head = Head.Start(server);                         // Android, new data folder
//   await head.WaitFor("page: NavigationPage > LandingPage");
//   head.Send("tap Sign In");
//   var screen = await head.WaitForScreen("entry emailEntry:");
//   await head.StopAsync();                                            // quit; the data folder stays
//   await using var again = Head.Start(server, dataFolder: head.DataFolder);
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace VELNENIX.Tests
{
    public sealed class Head : IAsyncDisposable
    {
        /// <summary>The seed file of the server stand-in (stubs/ElmeVikApi/seed.json, copied beside the tests).</summary>
        public static string SeedFile => Path.Combine(AppContext.BaseDirectory, "seed.json");

        /// <summary>Starts the server stand-in on a free 127.0.0.1 port with <paramref name="dataFile"/> (default: the seed file).</summary>
        public static Task<ElmeVikApi.Server> StartServerAsync(string dataFile = null) =>
            ElmeVikApi.Server.StartAsync(dataFile ?? SeedFile);

        readonly Process process;
        readonly StringBuilder output = new StringBuilder();
        readonly StringBuilder errors = new StringBuilder();
        int mark;

        /// <summary>The app's data folder (VELNENIX_DATA): pass it to a second Start to start the app again.</summary>
        public string DataFolder { get; }

        /// <summary>All standard output so far.</summary>
        public string Output { get { lock (output) return output.ToString(); } }

        /// <summary>Standard output since the last Send (or the start).</summary>
        public string Recent { get { lock (output) return output.ToString(mark, output.Length - mark); } }

        Head(Process process, string dataFolder)
        {
            this.process = process;
            DataFolder = dataFolder;
        }

        /// <summary>
        /// Starts the head against <paramref name="server"/> on <paramref name="platform"/> ("Android" or "iOS"),
        /// with <paramref name="dataFolder"/> as its data (default: a new temporary folder) and any extra settings
        /// (e.g. VELNENIX_CAMERA); <paramref name="offline"/> starts it in a network namespace of its own
        /// (unshare -n), whose only interface, loopback, is down: the device has no network.
        /// </summary>
        public static Head Start(ElmeVikApi.Server server, string platform = "Android", string dataFolder = null,
                                 IDictionary<string, string> settings = null, bool offline = false)
        {
            dataFolder ??= Directory.CreateTempSubdirectory("velnenix-").FullName;
            var dotnet = Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet";
            var start = new ProcessStartInfo(offline ? "unshare" : dotnet)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = AppContext.BaseDirectory,
                StandardOutputEncoding = Encoding.UTF8,
            };
            if (offline)
            {
                start.ArgumentList.Add("-n");
                start.ArgumentList.Add(dotnet);
            }
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "VELNENIX.Desktop.dll"));
            start.Environment["VELNENIX_DATA"] = dataFolder;
            start.Environment["VELNENIX_API"] = server.Url;
            start.Environment["VELNENIX_PLATFORM"] = platform;
            start.Environment.Remove("VELNENIX_CAMERA");
            if (settings != null)
                foreach (var setting in settings)
                    start.Environment[setting.Key] = setting.Value;

            var head = new Head(new Process { StartInfo = start }, dataFolder);
            head.process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (head.output) head.output.AppendLine(e.Data); };
            head.process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (head.output) head.errors.AppendLine(e.Data); };
            head.process.Start();
            head.process.BeginOutputReadLine();
            head.process.BeginErrorReadLine();
            return head;
        }

        /// <summary>
        /// Starts the head and signs in on the Sign In page as a user does; returns once a screen with
        /// <paramref name="ready"/> shows (default: the main UI, the side menu's or the tabs' My Bags).
        /// </summary>
        public static async Task<Head> StartSignedIn(ElmeVikApi.Server server, string platform, string email, string password,
                                                     string ready = null, IDictionary<string, string> settings = null)
        {
            var head = Start(server, platform, settings: settings);
            try
            {
                await head.WaitForScreen("LandingPage", 60);
                head.Send("tap Sign In");
                await head.WaitForScreen("SignInPage");
                head.Send("type emailEntry " + email);
                head.Send("type passwordEntry " + password);
                head.Send("tap Sign In");
                await head.WaitForScreen(ready ?? (platform == "iOS" ? "TabbedPage" : "MasterDetail") + " > NavigationPage > HomePage", 60);
                return head;
            }
            catch
            {
                await head.DisposeAsync();
                throw;
            }
        }

        /// <summary>Types one screen command (tap, type, pick, tab, menu, back, yes, no, resume, notify, quit).</summary>
        public void Send(string command)
        {
            lock (output) mark = output.Length;
            process.StandardInput.WriteLine(command);
            process.StandardInput.Flush();
        }

        /// <summary>Waits until <paramref name="text"/> is printed after the last Send; returns the output since then.</summary>
        public Task<string> WaitFor(string text, int seconds = 30) =>
            Wait(() => Recent.Contains(text, StringComparison.Ordinal) ? Recent : null, "\"" + text + "\"", seconds);

        /// <summary>Waits for a screen printed after the last Send that contains <paramref name="text"/>; returns that screen.</summary>
        public Task<string> WaitForScreen(string text, int seconds = 30) =>
            Wait(() =>
            {
                var recent = Recent;
                foreach (var screen in Screens(recent))
                    if (screen.Contains(text, StringComparison.Ordinal))
                        return screen;
                return null;
            }, "a screen with \"" + text + "\"", seconds);

        /// <summary>
        /// The screen on show now: once the app has settled (it has answered a command that matches nothing),
        /// the last screen printed, as a screen that has not changed is not printed again.
        /// </summary>
        public async Task<string> CurrentScreen(int seconds = 30)
        {
            const string probe = "tap ?current screen?";
            Send(probe);
            await WaitFor("[?] " + probe, seconds);
            string last = null;
            foreach (var screen in Screens(Output))
                last = screen;
            return last;
        }

        /// <summary>The screens in <paramref name="text"/>: each from its "=== " line to the next line that is not an element.</summary>
        static IEnumerable<string> Screens(string text)
        {
            var lines = text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
                if (lines[i].StartsWith("=== ", StringComparison.Ordinal))
                {
                    var screen = new StringBuilder();
                    int j = i;
                    do screen.Append(lines[j].TrimEnd('\r')).Append('\n');
                    while (++j < lines.Length && lines[j].Length > 0 && !lines[j].StartsWith("[", StringComparison.Ordinal) && !lines[j].StartsWith("=== ", StringComparison.Ordinal));
                    yield return screen.ToString();
                }
        }

        async Task<string> Wait(Func<string> found, string what, int seconds)
        {
            var clock = Stopwatch.StartNew();
            while (true)
            {
                var result = found();
                if (result != null)
                    return result;
                if (clock.Elapsed.TotalSeconds > seconds || process.HasExited)
                {
                    await Task.Delay(200);
                    result = found();
                    if (result != null)
                        return result;
                    throw new TimeoutException("Waited " + seconds + " s for " + what + (process.HasExited ? " (the head exited)" : "") +
                                               ".\n--- output so far ---\n" + Output + "--- errors ---\n" + errors);
                }
                await Task.Delay(50);
            }
        }

        /// <summary>Sends quit and waits for the head to end (killing it after 10 s); the data folder stays.</summary>
        public async Task StopAsync()
        {
            if (!process.HasExited)
            {
                try { Send("quit"); } catch (IOException) { }
                var exited = Task.Run(() => process.WaitForExit(10000));
                if (!await exited)
                    process.Kill(true);
            }
            process.WaitForExit();
        }

        public async ValueTask DisposeAsync()
        {
            try { await StopAsync(); }
            finally { process.Dispose(); }
        }
    }
}
