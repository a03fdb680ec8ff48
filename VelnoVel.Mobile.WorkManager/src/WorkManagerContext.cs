/*
 * Holds the authentication context for one user profile connection and adds its id, validity, sync
 * profile URL and server version to the base token data. Each internal mutator changes connection
 * state and also raises the inherited ContextUpdated flag, so holders of the context can detect
 * that it changed.
 */
namespace VelnoVel.Mobile.WorkManager
{
    using VelnoVel.Mobile.Plugins.Auth;

    public class WorkManagerContext : AuthContext
    {
        public WorkManagerContext(
            string serverUrl,
            string connectionName,
            string tokenType,
            string accessToken,
            string refreshToken,
            int userProfileConnectionId,
            bool userProfileConnectionValid,
            string userProfileConnectionSyncProfileUrl,
            string userProfileConnectionServerVersion)
            : base(serverUrl, connectionName, tokenType, accessToken, refreshToken)
        {
            UserProfileConnectionId = userProfileConnectionId;
            UserProfileConnectionValid = userProfileConnectionValid;
            UserProfileConnectionSyncProfileUrl = userProfileConnectionSyncProfileUrl;
            UserProfileConnectionServerVersion = userProfileConnectionServerVersion;
            // Fixed at construction: a missing sync URL marks a first sync, and a later
            // UpdateSyncUrl does not change it.
            InitialSync = userProfileConnectionSyncProfileUrl == null;
        }

        public int UserProfileConnectionId { get; }

        public string UserProfileConnectionServerVersion { get; }

        public string UserProfileConnectionSyncProfileUrl { get; private set; }

        public bool UserProfileConnectionValid { get; private set; }

        public bool ProfileUpdated { get; private set; }

        public bool InitialSync { get; }

        internal void InvalidateUserProfileConnection()
        {
            UserProfileConnectionValid = false;

            ContextUpdated = true;
        }

        internal void UpdateSyncUrl(string syncUrl)
        {
            UserProfileConnectionSyncProfileUrl = syncUrl;

            ContextUpdated = true;
        }

        internal void InvalidateProfile()
        {
            // This is only ever set to true; nothing in this class resets it.
            ProfileUpdated = true;

            ContextUpdated = true;
        }
    }
}
