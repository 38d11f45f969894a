// Stand-in for Google Play services tasks (Android.Gms.Tasks) and their await support
// (Android.Gms.Extensions).
using System;
using System.Runtime.CompilerServices;
using Android.OS;

namespace Android.Gms.Tasks
{
    public interface IOnSuccessListener
    {
        void OnSuccess(Java.Lang.Object result);
    }

    public interface IOnFailureListener
    {
        void OnFailure(Exception e);
    }

    public interface IOnCompleteListener
    {
        void OnComplete(Task task);
    }

    /// <summary>
    /// The result of an asynchronous Play services call. Listeners run on the UI thread, posted
    /// after the task completes (at once if it already has).
    /// </summary>
    public class Task : Java.Lang.Object
    {
        private readonly System.Threading.Tasks.TaskCompletionSource<Java.Lang.Object> source =
            new System.Threading.Tasks.TaskCompletionSource<Java.Lang.Object>(System.Threading.Tasks.TaskCreationOptions.RunContinuationsAsynchronously);

        internal Task()
        {
        }

        internal static Task FromResult(Java.Lang.Object result)
        {
            Task task = new Task();
            task.source.SetResult(result);
            return task;
        }

        internal static Task FromException(Exception exception)
        {
            Task task = new Task();
            task.source.SetException(exception);
            return task;
        }

        internal System.Threading.Tasks.Task<Java.Lang.Object> AsTask
        {
            get { return source.Task; }
        }

        public bool IsComplete
        {
            get { return source.Task.IsCompleted; }
        }

        public bool IsSuccessful
        {
            get { return source.Task.Status == System.Threading.Tasks.TaskStatus.RanToCompletion; }
        }

        public bool IsCanceled
        {
            get { return source.Task.IsCanceled; }
        }

        /// <summary>
        /// The result; throws when the task is not complete or failed.
        /// </summary>
        public Java.Lang.Object Result
        {
            get
            {
                if (!IsComplete)
                {
                    throw new InvalidOperationException("Task is not yet complete");
                }
                // A failed task rethrows its own exception here, where Play services wraps the
                // cause in a RuntimeExecutionException.
                return source.Task.GetAwaiter().GetResult();
            }
        }

        public Exception Exception
        {
            get { return source.Task.Exception?.InnerException; }
        }

        public Task AddOnSuccessListener(IOnSuccessListener listener)
        {
            source.Task.ContinueWith(t =>
            {
                if (t.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
                {
                    UiThread.Post(() => listener.OnSuccess(t.Result));
                }
            });
            return this;
        }

        public Task AddOnFailureListener(IOnFailureListener listener)
        {
            source.Task.ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    UiThread.Post(() => listener.OnFailure(t.Exception.InnerException));
                }
            });
            return this;
        }

        public Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            source.Task.ContinueWith(t => UiThread.Post(() => listener.OnComplete(this)));
            return this;
        }
    }
}

namespace Android.Gms.Extensions
{
    /// <summary>
    /// Lets the app await a Play services task; the awaited value is the task's result.
    /// </summary>
    public static class TasksExtensions
    {
        public static TaskAwaiter<Java.Lang.Object> GetAwaiter(this Android.Gms.Tasks.Task task)
        {
            return task.AsTask.GetAwaiter();
        }

        public static System.Threading.Tasks.Task<Java.Lang.Object> AsAsync(this Android.Gms.Tasks.Task task)
        {
            return task.AsTask;
        }
    }
}
