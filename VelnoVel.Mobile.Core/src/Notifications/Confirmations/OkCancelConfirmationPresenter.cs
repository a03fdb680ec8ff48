/*
 * Shows an OK/Cancel confirmation through the platform user-interaction service and writes the
 * user's answer back onto the same object. It passes the message, title, positive label and
 * negative label, but not the neutral label. The task returns the input instance with Confirmed
 * set, ready for its bool conversion.
 */
using VelnoVel.Mobile.Core.Notifications.Confirmations;
using VelnoVel.Mobile.Core.Platform;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.Core.Notifications.Confirmations
{
    /// <inheritdoc />
    public class OkCancelConfirmationPresenter : IConfirmationPresenter<OkCancelConfirmation>
    {
        public OkCancelConfirmationPresenter(IUserInteraction userInteraction)
        {
            UserInteraction = userInteraction;
        }

        /// <inheritdoc />
        public async Task<OkCancelConfirmation> ShowAsync(OkCancelConfirmation confirmation)
        {
            var userOk = await UserInteraction.ConfirmAsync(
                                confirmation.Message,
                                confirmation.Title,
                                confirmation.PositiveButtonText,
                                confirmation.NegativeButtonText);
            confirmation.Confirmed = userOk;
            return confirmation;
        }

        private IUserInteraction UserInteraction { get; set; }
    }
}
