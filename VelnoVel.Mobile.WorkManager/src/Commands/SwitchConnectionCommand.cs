/*
 * Switches the active user profile connection. The target id is saved as the profile's
 * LastActiveConnectionId. The target connection and its work manager profile are then fetched and
 * handed, with the current profile, to the save-state command. Each stage runs only while the
 * shared Notification is valid.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using System.Threading.Tasks;
using static VelnoVel.Mobile.Core.Mxp;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    public class SwitchConnectionCommand : ISwitchConnectionCommand
    {
        #region Fields

        private readonly IOfflineStore _offlineStore;
        private readonly ISaveWorkManagerStateCommand _saveWorkManagerStateCommand;

        public SwitchConnectionCommand(IOfflineStore offlineStore, ISaveWorkManagerStateCommand saveWorkManagerStateCommand)
        {
            _offlineStore = offlineStore;
            _saveWorkManagerStateCommand = saveWorkManagerStateCommand;
        }

        #endregion

        #region Methods

        public async Task<SwitchConnectionCommandResult> ExecuteAsync(SwitchConnectionCommandContext context)
        {
            var results = new Notification();
            // Stays null when the profile fetch or save fails, so the result then carries no
            // connection.
            UserProfileConnection targetUserProfileConnection = null;

            // Note the last active connection used on the user profile
            var currentUserProfile = (await _offlineStore.UserProfiles.FetchSingleUserProfileAsync(results));

            if (results.IsValid())
            {
                currentUserProfile.LastActiveConnectionId = context.TargetUserProfileConnectionId;
                results.AddRange(await _offlineStore.UserProfiles.SaveUserProfileAsync(currentUserProfile));
            }

            if (results.IsValid())
            {   
                await Insights.Track("UserSwitchConnection");

                //Set-up the target connection
                targetUserProfileConnection = (await _offlineStore.UserProfileConnections
                    .FetchUserProfileConnectionAsync(context.TargetUserProfileConnectionId, results));

                // Runs even if the connection fetch just added errors, since both fetches write
                // into the same results.
                var targetWorkManagerProfile = (await _offlineStore.Profiles.FetchProfileAsync(context.TargetUserProfileConnectionId, results));

                if (results.IsValid())
                {
                    // Workstate is saved only when both target fetches succeeded.
                    _saveWorkManagerStateCommand.Execute(new SaveWorkManagerStateContext(currentUserProfile,
                            targetUserProfileConnection,
                            targetWorkManagerProfile));
                }
            }

            // The connection, possibly null, and every collected message are returned together.
            return new SwitchConnectionCommandResult(targetUserProfileConnection) { Notification = results };
        }
        #endregion
    }
}
