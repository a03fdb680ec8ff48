/*
 * Callback that receives the SingleOptionPromptResult when an option is picked.
 */
namespace VelnoVel.Mobile.Core.Notifications.Alerts
{
    public interface ISingleOptionPromptDialogListener
    {
        void OnItemClick(SingleOptionPromptResult result);
    }
}
