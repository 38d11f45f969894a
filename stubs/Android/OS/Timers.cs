// Stand-in for the Android platform: Android.OS CountDownTimer, Handler, Looper, SystemClock and AsyncTask.
using System;
using System.Threading.Tasks;

namespace Android.OS
{
    /// <summary>
    /// Counts down on the UI thread: OnTick every interval, then OnFinish.
    /// </summary>
    public abstract class CountDownTimer : Java.Lang.Object
    {
        private readonly long millisInFuture;
        private readonly long countdownInterval;
        private long stopAt;
        private object pending;
        private bool cancelled;

        protected CountDownTimer(long millisInFuture, long countDownInterval)
        {
            this.millisInFuture = millisInFuture;
            countdownInterval = countDownInterval;
        }

        public abstract void OnTick(long millisUntilFinished);

        public abstract void OnFinish();

        public CountDownTimer Start()
        {
            lock (this)
            {
                cancelled = false;
                if (millisInFuture <= 0)
                {
                    // This stub posts OnFinish to the UI queue, so it runs after Start returns;
                    // Android's CountDownTimer calls onFinish directly inside start() when
                    // millisInFuture is zero or less.
                    UiThread.Post(OnFinish);
                    return this;
                }
                stopAt = UiThread.UptimeMillis + millisInFuture;
                pending = UiThread.PostDelayed(Step, 0);
            }
            return this;
        }

        public void Cancel()
        {
            lock (this)
            {
                cancelled = true;
                if (pending != null)
                {
                    UiThread.Remove(pending);
                    pending = null;
                }
            }
        }

        private void Step()
        {
            lock (this)
            {
                if (cancelled)
                {
                    return;
                }
            }
            long left = stopAt - UiThread.UptimeMillis;
            if (left <= 0)
            {
                OnFinish();
                return;
            }
            long started = UiThread.UptimeMillis;
            OnTick(left);
            lock (this)
            {
                if (cancelled)
                {
                    return;
                }
                long delay = left < countdownInterval
                    ? left
                    : Math.Max(0, countdownInterval - (UiThread.UptimeMillis - started));
                pending = UiThread.PostDelayed(Step, delay);
            }
        }
    }

    /// <summary>
    /// The main thread's looper.
    /// </summary>
    public sealed class Looper : Java.Lang.Object
    {
        private static readonly Looper main = new Looper();

        public static Looper MainLooper
        {
            get { return main; }
        }

        public static Looper MyLooper()
        {
            return UiThread.IsCurrent ? main : null;
        }
    }

    /// <summary>
    /// Posts work to the UI thread.
    /// </summary>
    public class Handler : Java.Lang.Object
    {
        public Handler()
        {
        }

        /// <summary>
        /// The looper argument is ignored here, and work always goes to the one UI thread; an
        /// Android Handler built on a looper runs its work on that looper's thread.
        /// </summary>
        public Handler(Looper looper)
        {
        }

        public bool Post(Action action)
        {
            UiThread.Post(action);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            UiThread.PostDelayed(action, delayMillis);
            return true;
        }
    }

    /// <summary>
    /// Clocks.
    /// </summary>
    public static class SystemClock
    {
        public static long UptimeMillis()
        {
            return UiThread.UptimeMillis;
        }

        /// <summary>
        /// This stub returns the uptime clock, unlike Android, where elapsedRealtime also counts
        /// time spent in deep sleep and uptimeMillis does not.
        /// </summary>
        public static long ElapsedRealtime()
        {
            return UiThread.UptimeMillis;
        }
    }

    /// <summary>
    /// Work in the background with its result handed to the UI thread.
    /// </summary>
    public abstract class AsyncTask<TParams, TProgress, TResult> : Java.Lang.Object
    {
        protected abstract TResult RunInBackground(params TParams[] @params);

        protected virtual void OnPreExecute()
        {
        }

        protected virtual void OnPostExecute(TResult result)
        {
        }

        /// <summary>
        /// This stub does not check whether the task already ran, so calling Execute twice runs it
        /// twice; Android's AsyncTask throws IllegalStateException in that case.
        /// </summary>
        public AsyncTask<TParams, TProgress, TResult> Execute(params TParams[] @params)
        {
            OnPreExecute();
            Task.Run(() =>
            {
                TResult result = RunInBackground(@params);
                UiThread.Post(() => OnPostExecute(result));
            });
            return this;
        }
    }
}
