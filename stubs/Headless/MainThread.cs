// Part of the headless platform stand-in (no phone UI thread here): the main thread. One loop runs
// queued work in order, with a SynchronizationContext that posts back to it, so awaits started on it
// come back to it, as they do on the phone's UI thread.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace Headless
{
    public static class MainThread
    {
        static readonly BlockingCollection<(Action work, bool tick)> Queue = new BlockingCollection<(Action, bool)>();
        static readonly Stopwatch Clock = Stopwatch.StartNew();
        static Thread thread;
        static bool quit;

        public static bool IsMain => Thread.CurrentThread == thread;

        /// <summary>Milliseconds since the loop last ran work other than animation ticks.</summary>
        public static long QuietFor => Clock.ElapsedMilliseconds - Interlocked.Read(ref lastWork);
        static long lastWork;

        public static void Post(Action work) => Queue.Add((work, false));

        /// <summary>Posts an animation tick: work that does not count as activity (see QuietFor).</summary>
        internal static void PostTick(Action work) => Queue.Add((work, true));

        public static void Quit() => Queue.Add((() => quit = true, false));

        /// <summary>
        /// Makes the calling thread the main thread and runs queued work until Quit. After each piece of
        /// work it calls <paramref name="afterWork"/>; when the queue is empty it calls <paramref name="idle"/>
        /// and then waits at most <paramref name="idleMs"/> for more work.
        /// </summary>
        public static void Run(Action afterWork, Action idle, int idleMs)
        {
            thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new MainContext());
            while (!quit)
            {
                if (!Queue.TryTake(out var item))
                {
                    try { idle(); }
                    catch (Exception e) { Output.Line("[unhandled] " + e); }
                    if (!Queue.TryTake(out item, idleMs))
                        continue;
                }
                if (!item.tick)
                    Interlocked.Exchange(ref lastWork, Clock.ElapsedMilliseconds);
                try
                {
                    item.work();
                    afterWork();
                }
                catch (Exception e)
                {
                    Output.Line("[unhandled] " + e);
                }
            }
        }

        sealed class MainContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainThread.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMain)
                {
                    d(state);
                    return;
                }
                Exception error = null;
                using (var done = new ManualResetEventSlim())
                {
                    MainThread.Post(() =>
                    {
                        try { d(state); }
                        catch (Exception e) { error = e; }
                        finally { done.Set(); }
                    });
                    done.Wait();
                }
                if (error != null)
                    throw error;
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
