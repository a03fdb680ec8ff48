/*
 * Defines the data shared by confirmation dialogs: a message, a title, three button labels and a
 * Confirmed flag that a presenter fills in once the user answers. OkCancelConfirmation presets OK
 * and Cancel labels and converts implicitly to bool, so a returned confirmation can be tested
 * directly in an if.
 */
using VelnoVel.Mobile.Core.Resources;

namespace VelnoVel.Mobile.Core.Notifications.Confirmations
{
    public abstract class ConfirmationBase : IConfirmation
    {
        protected ConfirmationBase(string message, string title)
        {
            Message = message;
            Title = title;
        }

        /// <inheritdoc />
        public bool Confirmed { get; set; }

        /// <inheritdoc />
        public string Message { get; set; }

        /// <inheritdoc />
        public string Title { get; private set; }

        /// <inheritdoc />
        public string PositiveButtonText { get; set; }

        /// <inheritdoc />
        public string NeutralButtonText { get; set; }

        /// <inheritdoc />
        public string NegativeButtonText { get; set; }
    }

    public class OkCancelConfirmation : ConfirmationBase
    {
        public OkCancelConfirmation(string message, string title) :
            base(message, title)
        {
            PositiveButtonText = CoreResources.ButtonOk;
            NegativeButtonText = CoreResources.ButtonCancel;
        }

        public static implicit operator bool (OkCancelConfirmation confirmation)
        {
            // A null confirmation converts to false instead of throwing.
            return confirmation != null && confirmation.Confirmed;
        }
    }
}
