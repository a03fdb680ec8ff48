/*
 * Declares the platform dialogs as tasks, each answered in its own type: bool,
 * ConfirmThreeButtonsResponse, InputResponse or SingleOptionPromptResult. Button captions are
 * optional parameters with English defaults, so a caller passes only the texts it changes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VelnoVel.Mobile.Core.Notifications.Alerts;
using VelnoVel.Mobile.Core.Notifications.Confirmations;

namespace VelnoVel.Mobile.Core.Notifications
{
    /// <summary>
    /// The platform's dialogs; each task completes when the user has answered.
    /// </summary>
    public interface IUserInteraction
    {
        Task AlertAsync(string message, string title = "", string okButton = "OK");

        Task<bool> ConfirmAsync(string message, string title = "", string okButton = "OK", string cancelButton = "Cancel");

        Task<ConfirmThreeButtonsResponse> ConfirmThreeButtonsAsync(string message, string title = null, string positive = "Yes", string negative = "No", string neutral = "Maybe");

        /// <summary>
        /// Every text but the message is optional, so named arguments let a caller set only
        /// initialText.
        /// </summary>
        Task<InputResponse> InputAsync(string message, string placeholder = null, string title = null, string okButton = "OK", string cancelButton = "Cancel", string initialText = null);

        Task<SingleOptionPromptResult> SingleOptionPromptAsync(string title, List<string> options);
    }
}
