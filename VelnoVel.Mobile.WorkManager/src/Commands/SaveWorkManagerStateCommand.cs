/*
 * Sets the application's current work manager state, either from a user profile, connection and
 * work manager profile that the caller supplies, or from what the offline store last recorded. The
 * three values must be given together or left out together. A mixed set is rejected with a
 * notification. A WorkManagerStateUpdatedEvent is published only when the result is valid.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    public class SaveWorkManagerStateCommand : ISaveWorkManagerStateCommand
    {
        private readonly IOfflineStore _offlineStore;

        public SaveWorkManagerStateCommand(IOfflineStore offlineStore)
        {
            _offlineStore = offlineStore;
        }

        /// <summary>
        /// When all three values are given, SaveState stores them directly with no lookup. When all
        /// three are null, ResolveState reads them from the offline store.
        /// </summary>
        public SaveWorkManagerStateCommandResult Execute(SaveWorkManagerStateContext context)
        {
            SaveWorkManagerStateCommandResult result;
            if (context.UserProfile != null && context.UserProfileConnection != null && context.WorkManagerProfile != null)
            {
                result = SaveState(context.UserProfile, context.UserProfileConnection, context.WorkManagerProfile);
            }
            else if (context.UserProfile == null && context.UserProfileConnection == null && context.WorkManagerProfile == null)
            {
                result = ResolveState();
            }
            else
            {
                // In this case nothing is saved, and the result's notification explains the
                // all-or-none rule.
                result = new SaveWorkManagerStateCommandResult(null, null, null);
                result.Notification = new Notification();
                result.Notification.Add(new NotificationItem("Please specify all or none of SaveWorkManagerStateContext properties.(UserProfile, UserProfileConnection, WorkManagerProfile)"));
            }

            // ResolveState can return a result without having saved any state, for example when
            // there is no last active connection, and the event is still published if that result
            // is valid.
            if (result.IsValid())
            {
                Mxp.Messenger.Publish(new WorkManagerStateUpdatedEvent(this, Mxp.App.State()));
            }

            return result;
        }

        private SaveWorkManagerStateCommandResult ResolveState()
        {
            var results = new Notification();
            var userProfile = _offlineStore.UserProfiles.FetchSingleUserProfile(results);
            UserProfileConnection userProfileConnection = null;
            WorkManagerProfile workManagerProfile = null;
            // The last active connection id is used as the key both for the connection and for the
            // work manager profile. Without it, only the user profile is returned.
            if (results.IsValid() && userProfile != null)
            {
                if (userProfile.LastActiveConnectionId.HasValue)
                {
                    userProfileConnection = _offlineStore.UserProfileConnections.FetchUserProfileConnection(userProfile.LastActiveConnectionId.Value, results);
                    workManagerProfile = _offlineStore.Profiles.FetchProfile(userProfile.LastActiveConnectionId.Value, results);

                    if (results.IsValid())
                    {
                        SaveState(userProfile, userProfileConnection, workManagerProfile);
                    }
                }
            }

            // The result is built here, not taken from SaveState, so that the notifications from
            // the fetches are kept in it.
            return new SaveWorkManagerStateCommandResult(userProfile, userProfileConnection, workManagerProfile) { Notification = results };
        }

        private SaveWorkManagerStateCommandResult SaveState(UserProfile userProfile, UserProfileConnection userProfileConnection, WorkManagerProfile workManagerProfile)
        {
            Mxp.App.State().Save(
                userProfile
                , userProfileConnection
                , workManagerProfile
            );

            return new SaveWorkManagerStateCommandResult(userProfile, userProfileConnection, workManagerProfile);
        }
    }
}
