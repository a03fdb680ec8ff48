/*
 * Asks the user for a reason, either chosen from the preconfigured reasons stored offline for the
 * connection and classification, or typed as free text. When no reasons exist the user goes
 * straight to a text prompt; otherwise a single-choice list is shown with a free-text entry
 * appended last. The outcome is SelectedReason, FreeTextReason or a not-selected item in the
 * result's Notification, and a failed fetch returns the result with only the fetch's own
 * notifications.
 */
namespace VelnoVel.Mobile.WorkManager.Commands
{
    using System.Linq;
    using System.Threading.Tasks;
    using Core;
    using Core.Notifications;
    using Core.Notifications.Alerts;
    using Core.Notifications.Input;
    using Models;
    using VelnoVel.Core;
    using Repositories;
    using Resources;

    public class LookupPreconfiguredReasonsCommand :
        ILookupPreconfiguredReasonsCommand
    {
        private readonly INotificationService _notificationService;
        private readonly IOfflineStore _offlineStore;

        public LookupPreconfiguredReasonsCommand(
            IOfflineStore offlineStore,
            INotificationService notificationService)
        {
            _offlineStore = offlineStore;
            _notificationService = notificationService;
        }

        /// <summary>
        /// Returns the typed text only when the prompt was confirmed and the text is not blank;
        /// otherwise it returns null and adds a not-selected item to results.
        /// </summary>
        private async Task<string> ShowInputPromptAsync(
            LookupReasonCommandContext context,
            Notification results)
        {
            string freeTextReason = null;

            var prompt = new InputPrompt(null, context.Title);
            prompt = await _notificationService.ShowInputPromptAsync(prompt);
            if (prompt.Confirmed && !string.IsNullOrWhiteSpace(prompt.Text))
            {
                freeTextReason = prompt.Text;
            }
            else
            {
                results.Add(
                    new NotificationItem(
                        AppResources.PreconfiguredReasonNotSelected));
            }

            return freeTextReason;
        }

        public async Task<LookupReasonCommandResult> ExecuteAsync(LookupReasonCommandContext context)
        {
            var result = new LookupReasonCommandResult();
            var reasons =
                await _offlineStore
                    .PreconfiguredReasons.FetchLookupWorkOrderPreconfiguredReasonsAsync(
                        context.UserProfileConnectionId,
                        context.Classification,
                        result.Notification);

            // Reasons are offered only when the fetch left the notification valid; otherwise the
            // result comes back with neither reason set.
            if (result.Notification.IsValid())
            {
                var promptReasons =
                    reasons.Select(x => x.Description).ToList();

                if (promptReasons.Count == 0)
                {
                    // there are no preconfigured reasons setup

                    result.FreeTextReason = await ShowInputPromptAsync(context, result.Notification);
                }
                else
                {
                    // allow the user to provide a reason..
                    promptReasons.Add(AppResources.PreconfiguredReasonFreeText);

                    // The free-text entry sits at index reasons.Count, one past the last
                    // preconfigured reason; for example, with 3 reasons the list has 4 entries,
                    // indexes 0 to 2 map to reasons and index 3 opens the text prompt.
                    var prompt = new SingleOptionPrompt(context.Title, promptReasons);

                    var promptResults = await _notificationService.ShowSingleOptionPromptAsync(prompt);
                    if (!promptResults.Cancelled && promptResults.Index != null)
                    {
                        // last reason is always freetext
                        if (promptResults.Index >= promptReasons.Count - 1)
                        {
                            // show a prompt to get the input reason
                            result.FreeTextReason = await ShowInputPromptAsync(context, result.Notification);
                        }
                        else if (promptResults.Index >= 0)
                        {
                            // ok thats the reason selected
                            result.SelectedReason = reasons[promptResults.Index.Value];
                        }
                        else
                        {
                            // Covers a negative index, which cannot map to any reason.
                            result.Notification.Add(
                                new NotificationItem(
                                    AppResources.PreconfiguredReasonNotSelected));
                        }
                    }
                    else
                    {
                        // Reached on cancel or a null index, so both are reported as no selection.
                        result.Notification.Add(
                            new NotificationItem(
                                AppResources.PreconfiguredReasonNotSelected));
                    }
                }
            }

            return result;
        }
    }
}
