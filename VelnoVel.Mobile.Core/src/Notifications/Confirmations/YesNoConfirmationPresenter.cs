/*
 * Shows a yes/no confirmation through the platform user-interaction service and records the
 * boolean answer on the confirmation it was given, which is then returned.
 */
using VelnoVel.Mobile.Core.Notifications.Confirmations;
using VelnoVel.Mobile.Core.Platform;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.Core.Notifications.Confirmations
{
    /// <summary>
    /// Asynchronously shows a native alert to the user.
    /// </summary>
    public class YesNoConfirmationPresenter : IConfirmationPresenter<YesNoConfirmation>
    {
        public YesNoConfirmationPresenter(IUserInteraction userInteraction)
        {
            UserInteraction = userInteraction;
        }

        /// <inheritdoc />
        public async Task<YesNoConfirmation> ShowAsync(YesNoConfirmation confirmation)
        {
            // Only the positive and negative labels are passed. A YesNoCancelConfirmation shown
            // through this presenter therefore has no neutral label sent, and this method leaves
            // its Cancelled flag untouched.
            var response = await UserInteraction.ConfirmAsync(
                                confirmation.Message,
                                confirmation.Title,
                                confirmation.PositiveButtonText,
                                confirmation.NegativeButtonText);

            confirmation.Confirmed = response;

            return confirmation;
        }

        private IUserInteraction UserInteraction { get; set; }
    }
}
