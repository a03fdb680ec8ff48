/*
 * Keeps one TaskCompletionSource per pending request code in a dictionary guarded by a lock.
 * StartActivityForResultAsync registers the source before starting the activity, so even a quick
 * result finds it. HandleActivityResult then removes the source and completes it. A view that is
 * neither an AndroidX Fragment nor an Activity gets an MxpException, and its entry is removed
 * again.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using VelnoVel.Mobile.Core.Tasks;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace VelnoVel.Mobile.Core.Views
{
    /// <summary>
    /// Starts activities for a result from a fragment or an activity and completes the waiting task when the result
    /// for its request code comes back. A new start with the same request code cancels the one still waiting.
    /// </summary>
    public class MxpActivityResultHandler : IMxpActivityResultHandler
    {
        private readonly Dictionary<int, TaskCompletionSource<MxpActivityResult>> _pending = new Dictionary<int, TaskCompletionSource<MxpActivityResult>>();

        public Task<MxpActivityResult> StartActivityForResultAsync(IMxpView view, Intent intent, int requestCode)
        {
            // RunContinuationsAsynchronously keeps awaiting code from running inline inside
            // TrySetResult, which is reached from the activity's OnActivityResult.
            var completion = new TaskCompletionSource<MxpActivityResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (_pending)
            {
                // The earlier waiter on the same code is cancelled, so its await throws
                // TaskCanceledException.
                if (_pending.TryGetValue(requestCode, out var previous))
                    previous.TrySetCanceled();
                _pending[requestCode] = completion;
            }

            switch (view)
            {
                case Fragment fragment:
                    fragment.StartActivityForResult(intent, requestCode);
                    break;
                case Activity activity:
                    activity.StartActivityForResult(intent, requestCode);
                    break;
                default:
                    lock (_pending)
                        _pending.Remove(requestCode);
                    throw new MxpException("Cannot start an activity for a result from " + view?.GetType().Name);
            }

            return completion.Task;
        }

        public bool HandleActivityResult(int requestCode, int resultCode, Intent data)
        {
            TaskCompletionSource<MxpActivityResult> completion;
            lock (_pending)
            {
                if (!_pending.TryGetValue(requestCode, out completion))
                    return false;
                _pending.Remove(requestCode);
            }

            // Completed outside the lock; the int is cast back to Android's Result, so -1 becomes
            // Result.Ok.
            completion.TrySetResult(new MxpActivityResult(requestCode, (Result)resultCode, data));
            return true;
        }
    }
}
