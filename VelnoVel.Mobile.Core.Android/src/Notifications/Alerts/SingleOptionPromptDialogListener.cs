/*
 * Listeners for the single-option prompt: the base keeps the last result in Result, and the async
 * variant also completes a task with it. Because the base call runs first, Result already holds
 * the value when awaiting code resumes.
 */
using System.Threading.Tasks;

namespace VelnoVel.Mobile.Core.Notifications.Alerts
{
    public class SingleOptionPromptDialogListener : ISingleOptionPromptDialogListener
    {
        public virtual void OnItemClick(SingleOptionPromptResult result)
        {
            Result = result;
        }

        public SingleOptionPromptResult Result { get; private set; }
    }

    public class SingleOptionPromptAsyncDialogListener : SingleOptionPromptDialogListener
    {
        private readonly TaskCompletionSource<SingleOptionPromptResult> _tcs =
            new TaskCompletionSource<SingleOptionPromptResult>();

        public Task<SingleOptionPromptResult> Task => _tcs.Task;

        public override void OnItemClick(SingleOptionPromptResult result)
        {
            base.OnItemClick(result);
            // An instance can complete only once; a second OnItemClick makes SetResult throw.
            _tcs.SetResult(result);
        }
    }
}
