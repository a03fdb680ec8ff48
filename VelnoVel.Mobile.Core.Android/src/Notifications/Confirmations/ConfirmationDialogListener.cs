/*
 * Maps each confirmation button to a ConfirmThreeButtonsResponse value (positive to Yes, negative
 * to No, neutral to Cancel) and keeps the latest in Response. The async subclass completes its
 * task with that value.
 */
using System.Threading.Tasks;

namespace VelnoVel.Mobile.Core.Notifications.Confirmations
{
    public class ConfirmationDialogListener : IConfirmationDialogListener
    {
        public virtual void OnNegativeButtonClick()
        {
            Response = ConfirmThreeButtonsResponse.No;
        }

        public virtual void OnNeutralButtonClick()
        {
            Response = ConfirmThreeButtonsResponse.Cancel;
        }

        public virtual void OnPositiveButtonClick()
        {
            Response = ConfirmThreeButtonsResponse.Yes;
        }

        /// <summary>
        /// Holds the enum's default value until a button is pressed.
        /// </summary>
        public ConfirmThreeButtonsResponse Response { get; private set; }
    }

    public class ConfirmationDialogAsyncListener : ConfirmationDialogListener
    {
        private readonly TaskCompletionSource<ConfirmThreeButtonsResponse> _tcs = new TaskCompletionSource<ConfirmThreeButtonsResponse>();

        public Task<ConfirmThreeButtonsResponse> Task => _tcs.Task;

        public override void OnNegativeButtonClick()
        {
            base.OnNegativeButtonClick();
            // The base call sets Response first, so the task completes with the value just chosen;
            // a second click on the same instance makes SetResult throw.
            _tcs.SetResult(Response);
        }

        public override void OnNeutralButtonClick()
        {
            base.OnNeutralButtonClick();
            _tcs.SetResult(Response);
        }

        public override void OnPositiveButtonClick()
        {
            base.OnPositiveButtonClick();
            _tcs.SetResult(Response);
        }
    }
}
