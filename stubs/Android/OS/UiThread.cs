// Stand-in for the Android platform: the main (UI) thread with its message queue, its
// SynchronizationContext, and a way to let it settle.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    /// <summary>
    /// The one UI thread. Work is posted to its queue (now or after a delay) and runs in order;
    /// `await` in code running on it comes back to it. Calls from other threads are not refused.
    /// </summary>
    public static class UiThread
    {
        private sealed class Message
        {
            public long Due;
            public long Sequence;
            public Action Action;
        }

        private static readonly object gate = new object();
        private static readonly List<Message> queue = new List<Message>();
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static long sequence;
        private static bool busy;
        private static int pendingOperations;
        private static Thread thread;

        /// <summary>Raised (on the UI thread) with an exception that escaped posted work.</summary>
        public static event Action<Exception> UnhandledException;

        /// <summary>The SynchronizationContext of the UI thread.</summary>
        public static SynchronizationContext SynchronizationContext { get; } = new UiSynchronizationContext();

        /// <summary>Milliseconds since the stand-in started (SystemClock.UptimeMillis).</summary>
        public static long UptimeMillis
        {
            get { return clock.ElapsedMilliseconds; }
        }

        /// <summary>True on the UI thread.</summary>
        public static bool IsCurrent
        {
            get { return thread != null && Thread.CurrentThread == thread; }
        }

        private static void EnsureStarted()
        {
            lock (gate)
            {
                if (thread != null)
                {
                    return;
                }
                thread = new Thread(Loop) { IsBackground = true, Name = "main" };
                thread.Start();
            }
        }

        /// <summary>Queues work to run on the UI thread after the work already queued.</summary>
        public static void Post(Action action)
        {
            PostDelayed(action, 0);
        }

        /// <summary>Queues work to run on the UI thread after a delay; returns a token for Remove.</summary>
        public static object PostDelayed(Action action, long delayMillis)
        {
            EnsureStarted();
            var message = new Message { Action = action, Due = delayMillis <= 0 ? 0 : UptimeMillis + delayMillis };
            lock (gate)
            {
                message.Sequence = sequence++;
                queue.Add(message);
                Monitor.PulseAll(gate);
            }
            return message;
        }

        /// <summary>Takes posted work off the queue.</summary>
        public static void Remove(object token)
        {
            lock (gate)
            {
                queue.Remove(token as Message);
            }
        }

        /// <summary>Runs the work on the UI thread and waits for it (inline when already there); exceptions come back to the caller.</summary>
        public static T Invoke<T>(Func<T> func)
        {
            if (IsCurrent)
            {
                return func();
            }
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim(false))
            {
                Post(() =>
                {
                    try
                    {
                        result = func();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
            if (error != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            }
            return result;
        }

        /// <summary>Runs the work on the UI thread and waits for it.</summary>
        public static void Invoke(Action action)
        {
            Invoke<object>(() =>
            {
                action();
                return null;
            });
        }

        private static Message TakeReady()
        {
            long now = UptimeMillis;
            Message best = null;
            foreach (Message message in queue)
            {
                if (message.Due <= now && (best == null || message.Due < best.Due || (message.Due == best.Due && message.Sequence < best.Sequence)))
                {
                    best = message;
                }
            }
            if (best != null)
            {
                queue.Remove(best);
            }
            return best;
        }

        private static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(SynchronizationContext);
            while (true)
            {
                Message message;
                lock (gate)
                {
                    while ((message = TakeReady()) == null)
                    {
                        long wait = -1;
                        foreach (Message m in queue)
                        {
                            long left = Math.Max(1, m.Due - UptimeMillis);
                            wait = wait < 0 ? left : Math.Min(wait, left);
                        }
                        Monitor.Wait(gate, wait < 0 ? Timeout.Infinite : (int)Math.Min(wait, int.MaxValue));
                    }
                    busy = true;
                }
                try
                {
                    message.Action();
                }
                catch (Exception e)
                {
                    Report(e);
                }
                finally
                {
                    lock (gate)
                    {
                        busy = false;
                        Monitor.PulseAll(gate);
                    }
                }
                SynchronizationContext.SetSynchronizationContext(SynchronizationContext);
            }
        }

        private static void Report(Exception e)
        {
            Action<Exception> handler = UnhandledException;
            if (handler != null)
            {
                try
                {
                    handler(e);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                Console.Error.WriteLine("Unhandled exception on the UI thread: " + e);
            }
        }

        /// <summary>
        /// True when nothing is due on the queue, nothing runs on the UI thread, no async void
        /// handler is waiting and no HTTP request of the app is under way.
        /// </summary>
        public static bool IsIdle
        {
            get
            {
                lock (gate)
                {
                    if (busy || pendingOperations > 0)
                    {
                        return false;
                    }
                    long now = UptimeMillis;
                    foreach (Message message in queue)
                    {
                        if (message.Due <= now)
                        {
                            return false;
                        }
                    }
                }
                return HttpWatch.InFlight == 0 && ThreadPool.PendingWorkItemCount == 0;
            }
        }

        /// <summary>
        /// Waits (from another thread) until the UI thread and the app's pending work have been
        /// idle for a short quiet time, or the timeout passes. Returns false on timeout.
        /// Work delayed into the future (timers) does not count as pending.
        /// </summary>
        public static bool WaitIdle(TimeSpan timeout, TimeSpan quiet)
        {
            if (IsCurrent)
            {
                throw new InvalidOperationException("The UI thread cannot wait for itself.");
            }
            EnsureStarted();
            var deadline = Stopwatch.StartNew();
            var quietFor = new Stopwatch();
            long completed = ThreadPool.CompletedWorkItemCount;
            while (true)
            {
                long nowCompleted = ThreadPool.CompletedWorkItemCount;
                bool idle = IsIdle && nowCompleted - completed <= 1;
                completed = nowCompleted;
                if (idle)
                {
                    if (!quietFor.IsRunning)
                    {
                        quietFor.Restart();
                    }
                    else if (quietFor.Elapsed >= quiet)
                    {
                        return true;
                    }
                }
                else
                {
                    quietFor.Reset();
                }
                if (deadline.Elapsed >= timeout)
                {
                    return false;
                }
                lock (gate)
                {
                    Monitor.Wait(gate, 10);
                }
            }
        }

        /// <summary>
        /// The UI thread's SynchronizationContext; counts running async void methods.
        /// </summary>
        private sealed class UiSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                UiThread.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                UiThread.Invoke(() => d(state));
            }

            public override void OperationStarted()
            {
                lock (gate)
                {
                    pendingOperations++;
                }
            }

            public override void OperationCompleted()
            {
                lock (gate)
                {
                    pendingOperations--;
                    Monitor.PulseAll(gate);
                }
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }

    /// <summary>
    /// Counts the HTTP requests under way (through System.Net.Http's diagnostics) and makes them
    /// fail while the device has no network.
    /// </summary>
    internal static class HttpWatch
    {
        private static int inFlight;
        private static bool installed;

        public static int InFlight
        {
            get { return Volatile.Read(ref inFlight); }
        }

        /// <summary>Set by the device: false makes new requests fail as with no network.</summary>
        public static volatile bool NetworkAvailable = true;

        public static void Install()
        {
            lock (typeof(HttpWatch))
            {
                if (installed)
                {
                    return;
                }
                installed = true;
            }
            DiagnosticListener.AllListeners.Subscribe(new ListenerObserver());
        }

        private sealed class ListenerObserver : IObserver<DiagnosticListener>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                {
                    listener.Subscribe(new EventObserver(), name => name.StartsWith("System.Net.Http.HttpRequestOut", StringComparison.Ordinal));
                }
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }
        }

        private sealed class EventObserver : IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(KeyValuePair<string, object> value)
            {
                if (value.Key == "System.Net.Http.HttpRequestOut.Start")
                {
                    if (!NetworkAvailable)
                    {
                        throw new System.Net.Http.HttpRequestException("Network is unreachable (the device's network is off)");
                    }
                    Interlocked.Increment(ref inFlight);
                }
                else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
                {
                    Interlocked.Decrement(ref inFlight);
                }
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }
        }
    }
}
