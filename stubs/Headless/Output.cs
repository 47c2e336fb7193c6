// Part of the headless platform stand-in (no phone screen here): the one place where the text
// screen and the other stand-ins print their lines, and the app's data folder (setting VELNENIX_DATA).
using System;
using System.IO;

namespace Headless
{
    public static class Output
    {
        static readonly object Sync = new object();

        public static void Line(string text)
        {
            lock (Sync)
            {
                Console.Out.WriteLine(text);
                Console.Out.Flush();
            }
        }
    }

    public static class DataFolder
    {
        static string path;

        /// <summary>The folder named by VELNENIX_DATA, else one under the user's local application data; created on first use.</summary>
        public static string Path
        {
            get
            {
                if (path == null)
                {
                    var folder = Environment.GetEnvironmentVariable("VELNENIX_DATA");
                    if (string.IsNullOrEmpty(folder))
                        folder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VELNENIX");
                    Directory.CreateDirectory(folder);
                    path = folder;
                }
                return path;
            }
        }
    }
}
