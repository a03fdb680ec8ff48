/*
 * Keeps the outcome of the latest click in Response: OK with the typed text, or not OK with Text
 * unset; subclasses extend the virtual callbacks.
 */
namespace VelnoVel.Mobile.Core.Notifications.Input
{
    public class InputDialogListener : IInputDialogListener
    {
        public virtual void OnCancelClick() => Response = new InputResponse { Ok = false };

        public virtual void OnOkClick(string input) => Response = new InputResponse { Ok = true, Text = input };

        public InputResponse Response { get; private set; }
    }
}
