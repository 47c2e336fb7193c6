// Stands in for Xamarin.Insights (namespace Xamarin, static class Insights), a retired analytics
// service that no registry serves: identified users and reported exceptions are written to standard
// error, one entry each, and nowhere else.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin
{
    public static class Insights
    {
        static readonly object Sync = new object();

        public static void Identify(string uid, IDictionary<string, string> table)
        {
            var details = table == null ? "" : string.Join(", ", table.Select(p => p.Key + "=" + p.Value));
            Write("[insights] identify " + uid + (details.Length > 0 ? ": " + details : ""));
        }

        public static void Report(Exception exception)
        {
            Write("[insights] report: " + (exception == null ? "(no exception)" : exception.ToString()));
        }

        static void Write(string text)
        {
            lock (Sync)
            {
                Console.Error.WriteLine(text);
                Console.Error.Flush();
            }
        }
    }
}
