/*
 * Checks work-order status changes and change-log entry types against the current mobile status,
 * adding a message to the caller's Notification for each rule broken. Status changes are looked up
 * in a fixed table of allowed next statuses, while change-log checks are a series of guarded
 * conditions. Both public methods return results.IsValid() after their checks, so items already in
 * the passed Notification also affect the answer.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public static class WorkOrderStatusValidator
    {
        /// <summary>
        /// Maps each status to the statuses it may move to next: NotRead to NotStarted to Started,
        /// then Started and Paused may switch to each other or go to AwaitingCompletion, which
        /// leads to Completed, and Completed has no next status.
        /// </summary>
        private static readonly Dictionary<MobileStatus, HashSet<MobileStatus>> _allowedStatusChanges = new Dictionary<MobileStatus, HashSet<MobileStatus>>
        {
            {MobileStatus.NotRead, new HashSet<MobileStatus>{MobileStatus.NotStarted}},
            {MobileStatus.NotStarted, new HashSet<MobileStatus>{MobileStatus.Started}},
            {MobileStatus.Started, new HashSet<MobileStatus>{MobileStatus.Paused, MobileStatus.AwaitingCompletion}},
            {MobileStatus.Paused, new HashSet<MobileStatus>{MobileStatus.Started, MobileStatus.AwaitingCompletion}},
            {MobileStatus.AwaitingCompletion, new HashSet<MobileStatus>{MobileStatus.Completed}},
            {MobileStatus.Completed, new HashSet<MobileStatus>{}},
        };

        public static bool CanChangeStatus(MobileStatus currentMobileStatus, MobileStatus targetMobileStatus, Notification results)
        {
            Validate(currentMobileStatus, targetMobileStatus, results);
            return results.IsValid();
        }

        /// <summary>
        /// Each check applies only when changeType equals its own value, and the six values differ,
        /// so at most one message is added per call; any other change type adds nothing.
        /// </summary>
        public static bool CanSaveChangeLogEntry(MobileStatus currentMobileStatus, ChangeType changeType, Notification results)
        {
            Validate(changeType == ChangeType.Read, currentMobileStatus == MobileStatus.NotStarted, AppResources.MessageCreateChangeLogEntryFailedMustBeWorkNotStarted, results);
            Validate(changeType == ChangeType.Start, currentMobileStatus == MobileStatus.Started, AppResources.MessageCreateChangeLogEntryFailedMustBeWorkStarted, results);
            Validate(changeType == ChangeType.Stop, currentMobileStatus == MobileStatus.AwaitingCompletion, AppResources.MessageCreateChangeLogEntryFailedMustBeAwaitingSignOff, results);
            // Save is allowed only while the status comes before Completed, so this depends on the
            // enum's underlying numbers staying ordered by progress.
            Validate(changeType == ChangeType.Save, currentMobileStatus < MobileStatus.Completed, AppResources.MessageCreateChangeLogEntryFailedSaveNotAllowed, results);
            Validate(changeType == ChangeType.SignOff, currentMobileStatus == MobileStatus.Completed, AppResources.MessageCreateChangeLogEntryFailedMustBeSignedOff, results);
            Validate(changeType == ChangeType.Submit, currentMobileStatus == MobileStatus.Completed, AppResources.MessageCreateChangeLogEntryFailedMustBeCompleted, results);
            
            return results.IsValid();
        }

        private static void Validate(MobileStatus currentMobileStatus, MobileStatus targetMobileStatus, Notification results)
        {
            // The indexer throws KeyNotFoundException for a status that has no entry in the table.
            HashSet<MobileStatus> allowedStatusChange = _allowedStatusChanges[currentMobileStatus];
            if (allowedStatusChange.Contains(targetMobileStatus))
            {
                return;
            }

            // Reached only for a target not in the allowed set; a same-status request, such as
            // Started to Started, gets its own message instead of the list of allowed statuses.
            if (currentMobileStatus == targetMobileStatus)
            {
                results.Add(new NotificationItem($"The work order is already {targetMobileStatus}"));
            }
            else if (allowedStatusChange.Count > 0)
            {
                // Joins all but the last allowed status with commas and puts "or" before the last:
                // one entry gives just that status, and from Started the two entries give "Paused
                // or AwaitingCompletion", in the set's enumeration order.
                string allowedStatuses = string.Join(", ", allowedStatusChange.Take(allowedStatusChange.Count - 1))
                                         + (allowedStatusChange.Count > 1 ? " or " : string.Empty)
                                         + allowedStatusChange.LastOrDefault();
                results.Add(new NotificationItem($"From {currentMobileStatus}, a work order can only be changed to {allowedStatuses}"));
            }
            else
            {
                // Only Completed has an empty set, so any change from Completed to a different
                // status ends here.
                results.Add(new NotificationItem(string.Format(CultureInfo.InvariantCulture, "From {0}, no other state changes can be made", currentMobileStatus)));
            }
        }

        /// <summary>
        /// Adds errorMessage only when preCondition holds and condition is false; a false
        /// preCondition means the rule does not apply to this call.
        /// </summary>
        private static void Validate(bool preCondition, bool condition, string errorMessage, Notification results)
        {
            if (!preCondition || condition) return;
            results.Add(new NotificationItem(errorMessage));
        }
    }
}
