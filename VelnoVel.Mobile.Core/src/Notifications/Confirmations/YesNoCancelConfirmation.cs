/*
 * Extends the yes/no confirmation with Cancel in the neutral button slot and a settable Cancelled
 * flag.
 */
using VelnoVel.Mobile.Core.Resources;

namespace VelnoVel.Mobile.Core.Notifications.Confirmations
{
    public class YesNoCancelConfirmation : YesNoConfirmation
    {
        public YesNoCancelConfirmation(string message, string title)
            : base(message, title)
        {
            PositiveButtonText = CoreResources.ButtonYes;
            NegativeButtonText = CoreResources.ButtonNo;
            NeutralButtonText = CoreResources.ButtonCancel;
        }

        public bool Cancelled { get; set; }
    }
}
