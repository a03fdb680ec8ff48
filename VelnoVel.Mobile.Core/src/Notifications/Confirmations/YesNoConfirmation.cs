/*
 * A confirmation whose positive and negative buttons use the localised Yes and No labels; the
 * neutral label is left unset.
 */
using VelnoVel.Mobile.Core.Resources;

namespace VelnoVel.Mobile.Core.Notifications.Confirmations
{
    public class YesNoConfirmation : ConfirmationBase
    {
        public YesNoConfirmation(string message, string title) : base(message, title)
        {
            PositiveButtonText = CoreResources.ButtonYes;
            NegativeButtonText = CoreResources.ButtonNo;
        }
    }
}
