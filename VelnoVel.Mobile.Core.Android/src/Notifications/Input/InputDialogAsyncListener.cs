/*
 * Turns the input dialog's click callbacks into an awaitable Task: each override lets the base
 * class record Response first, then completes the task with that response.
 */
using System.Threading.Tasks;

namespace VelnoVel.Mobile.Core.Notifications.Input
{
    public class InputDialogAsyncListener : InputDialogListener
    {
        public Task<InputResponse> Task => _tcs.Task;

        public override void OnCancelClick()
        {
            base.OnCancelClick();
            _tcs.SetResult(Response);
        }

        public override void OnOkClick(string input)
        {
            base.OnOkClick(input);
            _tcs.SetResult(Response);
        }

        private readonly TaskCompletionSource<InputResponse> _tcs = new TaskCompletionSource<InputResponse>();
    }
}
