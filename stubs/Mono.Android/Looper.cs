// Stand-in for Android's main looper: the device's one UI thread and its message queue.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper
    {
        public static Looper MainLooper { get; } = new Looper();

        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;
        int pending;

        public static event Action<Exception> UnhandledException;

        Looper()
        {
            // Runs on a background thread of its own, unlike Android, whose main looper runs on
            // the process's main thread.
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsCurrentThread => Thread.CurrentThread == thread;

        public bool IsIdle => Volatile.Read(ref pending) == 0;

        public DateTime LastActivity { get; private set; } = DateTime.UtcNow;

        public void Post(Action action)
        {
            Interlocked.Increment(ref pending);
            queue.Add(action);
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception e)
                {
                    // Logs and goes on, where Android's uncaught exception ends the process.
                    Console.Error.WriteLine("Unhandled exception on the UI thread: " + e);
                    UnhandledException?.Invoke(e);
                }
                finally
                {
                    LastActivity = DateTime.UtcNow;
                    Interlocked.Decrement(ref pending);
                }
            }
        }

        sealed class LooperSynchronizationContext : SynchronizationContext
        {
            readonly Looper looper;

            public LooperSynchronizationContext(Looper looper) => this.looper = looper;

            public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (looper.IsCurrentThread) { d(state); return; }
                using var done = new ManualResetEventSlim();
                looper.Post(() => { try { d(state); } finally { done.Set(); } });
                done.Wait();
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
