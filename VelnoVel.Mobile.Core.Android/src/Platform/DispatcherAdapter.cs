/*
 * Runs actions on the Android UI thread by posting them to the application's synchronization
 * context. BeginInvoke posts and returns at once. Invoke runs the action inline when already on
 * that thread. Otherwise it blocks on a reset event until the posted action finishes, and it
 * rethrows any failure wrapped in a TargetInvocationException. InvokeAsync returns a task that the
 * posted action completes or faults.
 */
using VelnoVel.Mobile.Core;
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;

namespace VelnoVel.Mobile.Core.Platform
{
    public class DispatcherAdapter : IDispatchOnUIThread
    {
        public DispatcherAdapter()
        {
        }

        public void BeginInvoke(Action action)
        {
            Application.SynchronizationContext.Post(ignored => action(), null);
        }

        public bool IsOnUIThread => CheckAccess();

        public void Invoke(Action action)
        {
            // Running inline matters here: posting from the UI thread and then blocking it in
            // WaitOne would stop the posted action from ever running.
            if (CheckAccess())
            {
                action();
                return;
            }

            var waitHandle = new ManualResetEvent(false);
            // The exception is captured inside the posted action so it can be rethrown on the
            // waiting thread rather than on the UI thread.
            Exception exception = null;
            Action method = () =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    exception = ex;
                }

                // Set is reached whether or not the action threw, so the WaitOne below always
                // returns once the action has run.
                waitHandle.Set();
            };

            Application.SynchronizationContext.Post(ignored => method(), null);

            waitHandle.WaitOne();
            if (exception != null)
                throw new TargetInvocationException("An error occurred while dispatching a call to the UI Thread", exception);
        }

        public Task InvokeAsync(Action action)
        {
            var taskSource = new TaskCompletionSource<object>();
            Action method = () =>
            {
                try
                {
                    action();
                    taskSource.SetResult(null);
                }
                catch (Exception ex)
                {
                    // A failure faults the returned task, so awaiting callers see the original
                    // exception rather than a wrapped one.
                    taskSource.SetException(ex);
                }
            };

            Application.SynchronizationContext.Post(ignored => method(), null);

            return taskSource.Task;
        }

        private bool CheckAccess()
        {
            // The current thread counts as the UI thread only when its current context is the same
            // instance as the application's context.
            return Application.SynchronizationContext == SynchronizationContext.Current;
        }
    }
}
