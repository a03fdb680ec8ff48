/*
 * Runs a single save pipeline for one server connection, gathering every outcome in one
 * Notification. When Login is set it signs in with the user name, password and server details held
 * on the connection, and copies the returned token and identity onto it. After that, each step
 * (saving the connection, pointing the user profile at it, refreshing app state) runs only while
 * that notification is still valid, so the first failure stops all later writes. The caller gets
 * the gathered notification back rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Plugins.Auth;
using VelnoVel.Mobile.Plugins.Auth.Models;
using VelnoVel.Mobile.Plugins.Auth.Services;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.Repositories;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Saves a server connection, signing in first when asked, and can make it the user's active
    /// connection and refresh app state.
    /// </summary>
    public class SaveUserProfileConnectionCommand : ISaveUserProfileConnectionCommand
    {
        /// <summary>
        /// Used only when the context asks for a sign-in.
        /// </summary>
        private readonly ISyneDexAuthService _authService;

        private readonly IOfflineStore _offlineStore;

        /// <summary>
        /// Pushes the user profile, the connection and the work profile into app state at the end
        /// of a successful save.
        /// </summary>
        private readonly ISaveWorkManagerStateCommand _saveStateCommand;

        public SaveUserProfileConnectionCommand(ISyneDexAuthService authService, IOfflineStore offlineStore, ISaveWorkManagerStateCommand saveStateCommand)
        {
            _authService = authService;
            _offlineStore = offlineStore;
            _saveStateCommand = saveStateCommand;
        }

        public async Task<ApplicationCommandResult> ExecuteAsync(SaveUserProfileCommandContext context)
        {
            var results = new Notification();
            // Without Login no sign-in is attempted, and the connection keeps whatever token
            // fields it already carries.
            if (context.Login)
            {
                var logonResult = await _authService.LogonAsync(CreateLogonCredentials(context), CreateServerConnection(context));
                // Merging the sign-in notification means every later IsValid check also reflects
                // whether the sign-in succeeded.
                results.AddRange(logonResult.Notification);
                // Token and identity are copied only after a successful sign-in; a failed sign-in
                // leaves the connection unsaved.
                if (results.IsValid())
                {
                    // Every token field is overwritten together, so the saved connection never
                    // mixes old and new token values.
                    context.UserProfileConnection.AuthAccessToken = logonResult.AuthToken.AccessToken;
                    context.UserProfileConnection.AuthExpires = logonResult.AuthToken.Expires;
                    context.UserProfileConnection.AuthExpiresIn = logonResult.AuthToken.ExpiresIn;
                    context.UserProfileConnection.AuthIssued = logonResult.AuthToken.Issued;
                    context.UserProfileConnection.AuthRefreshToken = logonResult.AuthToken.RefreshToken;
                    context.UserProfileConnection.AuthTokenType = logonResult.AuthToken.TokenType;
                    // IsLoggedIn is set true only here, after a valid sign-in.
                    context.UserProfileConnection.IsLoggedIn = true;
                    context.UserProfileConnection.StaffMemberId = logonResult.Identity.StaffMemberId;
                    context.UserProfileConnection.StaffMemberCode = logonResult.Identity.StaffMemberCode;
                    context.UserProfileConnection.StaffMemberDescription = logonResult.Identity.StaffMemberDescription;
                    context.UserProfileConnection.WorkOrderTypeOfWorkId = logonResult.Identity.WorkOrderTypeOfWorkId;
                    context.UserProfileConnection.WorkOrderTypeOfWorkCode = logonResult.Identity.WorkOrderTypeOfWorkCode;
                    context.UserProfileConnection.WorkOrderTypeOfWorkDescription =logonResult.Identity.WorkOrderTypeOfWorkDescription;
                }
            }

            if (results.IsValid())
            {
                // A profile change during the initial sync keeps the sync profile url and records
                // no error.
                if (context.ProfileUpdated && !context.InitialSync)
                {
                    // Clearing the sync profile url after a profile change outside the initial
                    // sync forces a fresh sync, and the saved error tells the user why.
                    context.UserProfileConnection.SyncProfileUrl = null;
                    await _offlineStore.Errors.SaveErrorAsync(ErrorPathBuilder.ForGeneral(context.UserProfileConnection.Id.Value), ErrorType.DownloadSave, AppResources.SyncProfileChangedReSyncNeeded);
                }

                // The save's notification is merged, so a failed save also blocks the
                // active-connection and state steps below.
                results.AddRange(await _offlineStore.UserProfileConnections.SaveUserProfileConnectionAsync(context.UserProfileConnection));
                // This check repeats the first branch's condition, so errors are deleted only
                // after a sign-in attempt that left results valid.
                if (context.Login)
                {
                    // A successful sign-in clears earlier authentication errors for this
                    // connection.
                    await _offlineStore.Errors.DeleteErrorsAsync(ErrorPathBuilder.ForAuthentication(context.UserProfileConnection.Id.Value), ErrorType.DownloadSave);
                }
            }

            // Runs even after a failure, using the same notification, so any fetch error joins the
            // results.
            var userProfile = await _offlineStore.UserProfiles.FetchSingleUserProfileAsync(results);

            // The user profile is changed only when the caller asks for this connection to become
            // active.
            if (results.IsValid() && context.MakeThisMyActiveConnection)
            {
                // This uses the Id of the connection saved above.
                userProfile.LastActiveConnectionId = context.UserProfileConnection.Id;
                results.AddRange(await _offlineStore.UserProfiles.SaveUserProfileAsync(userProfile));
            }

            if (results.IsValid())
            {
                // State is refreshed only when this connection is, or is about to become, the
                // active one.
                if (Mxp.App.State().ActiveUserProfileConnection?.Id == context.UserProfileConnection.Id || context.MakeThisMyActiveConnection)
                {
                    // By default the work profile already held in app state is reused, which
                    // avoids a store read.
                    var workManagerProfile = Mxp.App.State().WorkManagerProfile;
                    // The stored work profile is reloaded when the profile changed or none is in
                    // app state yet.
                    if (context.ProfileUpdated || workManagerProfile == null)
                    {
                        // Fetch problems are added to results, which the caller receives with the
                        // other outcomes.
                        workManagerProfile = await _offlineStore.Profiles.FetchProfileAsync(context.UserProfileConnection.Id.Value, results);
                    }

                    // The state context combines the profile fetched above, this connection and
                    // the chosen work profile.
                    _saveStateCommand.Execute(new SaveWorkManagerStateContext(userProfile, context.UserProfileConnection, workManagerProfile));
                }
            }
            // Success or failure, the whole notification goes back to the caller.
            return new ApplicationCommandResult
            {
                Notification = results
            };
        }

        /// <summary>
        /// Credentials are read directly from the connection record being saved.
        /// </summary>
        private LogonCredentials CreateLogonCredentials(SaveUserProfileCommandContext context)
        {
            return new LogonCredentials
            {
                UserName = context.UserProfileConnection.UserName,
                Password = context.UserProfileConnection.Password
            };
        }

        /// <summary>
        /// ServerAlias takes the connection's own Name, while ConnectionName comes from
        /// ServerConnectionName.
        /// </summary>
        private ServerConnection CreateServerConnection(SaveUserProfileCommandContext context)
        {
            return new ServerConnection
            {
                ConnectionName = context.UserProfileConnection.ServerConnectionName,
                ConnectionUrl = context.UserProfileConnection.ConnectionUrl,
                ServerVersion = context.UserProfileConnection.ServerVersion,
                ServerAlias = context.UserProfileConnection.Name,
                ServerUrl = context.UserProfileConnection.ServerUrl
            };
        }

    }
}
