/*
 * Shows a text-input dialog through the platform user-interaction service. It passes the message,
 * placeholder, title, both button labels and the initial text, then copies the response's Ok flag
 * and text onto the same prompt and returns it.
 */
using VelnoVel.Mobile.Core.Platform;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.Core.Notifications.Input
{
    /// <inheritdoc />
    public class InputPromptPresenter : IInputPromptPresenter<InputPrompt>
    {
        public InputPromptPresenter(IUserInteraction userInteraction)
        {
            UserInteraction = userInteraction;
        }

        /// <inheritdoc />
        public async Task<InputPrompt> ShowAsync(InputPrompt inputPrompt)
        {
            var response = await UserInteraction.InputAsync(
                                inputPrompt.Message,
                                inputPrompt.PlaceHolderText,
                                inputPrompt.Title,
                                inputPrompt.PositiveButtonText,
                                inputPrompt.NegativeButtonText,
                                inputPrompt.InitialText);

            inputPrompt.Confirmed = response.Ok;
            // Text is copied whatever Ok is, so callers should check Confirmed before using it.
            inputPrompt.Text = response.Text;
            return inputPrompt;
        }

        private IUserInteraction UserInteraction { get; set; }
    }
}
