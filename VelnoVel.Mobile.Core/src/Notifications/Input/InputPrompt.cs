/*
 * Carries the text and labels for a text-input dialog and, after it is shown, the user's answer in
 * Confirmed and Text. The buttons default to localised OK and Cancel. The implicit bool conversion
 * is true only for a non-null prompt that the user confirmed.
 */
using VelnoVel.Mobile.Core.Resources;

namespace VelnoVel.Mobile.Core.Notifications.Input
{
    public class InputPrompt : IInputPrompt
    {
        public InputPrompt(string message, string title)
        {
            Message = message;
            Title = title;
            PositiveButtonText = CoreResources.ButtonOk;
            NegativeButtonText = CoreResources.ButtonCancel;
        }
        public bool Confirmed { get; set; }
        public string InitialText { get; set; }
        public string PositiveButtonText { get; set; }

        public string NegativeButtonText { get; set; }

        public string Message { get; private set; }

        public string PlaceHolderText { get; set; }

        public string Text { get; set; }

        public string Title { get; set; }

        public static implicit operator bool (InputPrompt inputPrompt)
        {
            return inputPrompt != null && inputPrompt.Confirmed;
        }
    }
}
