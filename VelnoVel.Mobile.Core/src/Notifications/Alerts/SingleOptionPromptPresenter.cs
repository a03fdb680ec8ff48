/*
 * Shows a single-choice prompt by passing its title and options to the platform user-interaction
 * service, then returns that service's result, which carries the chosen index or a cancelled flag.
 */
using System.Threading.Tasks;
using VelnoVel.Mobile.Core.Platform;

namespace VelnoVel.Mobile.Core.Notifications.Alerts
{
    public class SingleOptionPromptPresenter : ISingleOptionPromptPresenter
    {
        private readonly IUserInteraction _userInteraction;

        public SingleOptionPromptPresenter(IUserInteraction userInteraction)
        {
            _userInteraction = userInteraction;
        }

        /// <inheritdoc />
        public async Task<SingleOptionPromptResult> ShowAsync(ISingleOptionPrompt prompt)
        {
            return await _userInteraction.SingleOptionPromptAsync(prompt.Title, prompt.Options);
        }
    }
}
