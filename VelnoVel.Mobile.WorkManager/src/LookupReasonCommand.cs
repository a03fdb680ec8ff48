/*
 * Carries the input and output of a reason lookup command. The context holds a user profile
 * connection id, a title and a reason classification, and the result carries a selected
 * preconfigured reason and a free-text reason.
 */
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager
{
    public class LookupReasonCommandContext
    {
        public LookupReasonCommandContext(int userProfileConnectionId, string title, PreconfiguredReasonClassification classification)
        {
            UserProfileConnectionId = userProfileConnectionId;
            Title = title;
            Classification = classification;
        }

        /// <summary>
        /// Classification is set only in the constructor.
        /// </summary>
        public PreconfiguredReasonClassification Classification { get; private set; }

        public string Title { get; }

        public int UserProfileConnectionId { get; }
    }

    public class LookupReasonCommandResult : ApplicationCommandResult
    {
        public string FreeTextReason { get; set; }

        public LookupWorkOrderPreconfiguredReason SelectedReason { get; set; }
    }
}
