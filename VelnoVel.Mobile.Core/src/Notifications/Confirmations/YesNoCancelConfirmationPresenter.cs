/*
 * Shows a yes/no/cancel prompt through the injected user-interaction service, then records the
 * chosen button on the same confirmation object it returns.
 */
using VelnoVel.Mobile.Core.Platform;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.Core.Notifications.Confirmations
{
    /// <inheritdoc />
    public class YesNoCancelConfirmationPresenter : IConfirmationPresenter<YesNoCancelConfirmation>
    {
        public YesNoCancelConfirmationPresenter(IUserInteraction userInteraction)
        {
            // The service is stored without a null check, so a null argument only fails when
            // ShowAsync first calls it.
            UserInteraction = userInteraction;
        }

        /// <inheritdoc />
        public async Task<YesNoCancelConfirmation> ShowAsync(YesNoCancelConfirmation confirmation)
        {
            var response = await UserInteraction.ConfirmThreeButtonsAsync(
                                confirmation.Message,
                                confirmation.Title,
                                confirmation.PositiveButtonText,
                                confirmation.NegativeButtonText,
                                confirmation.NeutralButtonText);

            // Choosing No leaves both Confirmed and Cancelled false.
            confirmation.Confirmed = response == ConfirmThreeButtonsResponse.Yes;
            // Both flags are overwritten on each call, so a reused confirmation keeps no earlier
            // answer.
            confirmation.Cancelled = response == ConfirmThreeButtonsResponse.Cancel;

            // The caller gets back its own instance, now updated, rather than a new object.
            return confirmation;
        }

        private IUserInteraction UserInteraction { get; set; }
    }
}
