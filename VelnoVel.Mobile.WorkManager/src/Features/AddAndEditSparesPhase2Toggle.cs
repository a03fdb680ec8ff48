/*
 * Feature toggle for phase 2 of spares adding and editing, on when the active connection's server
 * version passes IsVersionLaterOrEqualTo against 5.14.0.
 */
using VelnoVel.Mobile.Core;

namespace VelnoVel.Mobile.WorkManager.Features
{
    public class AddAndEditSparesPhase2Toggle : IFeatureToggle
    {
        public const string ToggleName = "CanAddAndEditSparesPhase2";

        public bool Enabled
        {
            get
            {
                // With no app state or no active connection, the ?. chain hands null to IsEnabled.
                return IsEnabled(Mxp.App.State()?.ActiveUserProfileConnection?.ServerVersion);
            }

            // Writes are ignored; the value is recomputed on each read.
            set
            {
            }
        }

        public string Name
        {
            get
            {
                return ToggleName;
            }
        }

        /// <summary>
        /// Add and edit spares phase 2 features
        /// </summary>
        /// <param name="serverVersion"></param>
        /// <returns></returns>
        public bool IsEnabled(string serverVersion)
        {
            return serverVersion.IsVersionLaterOrEqualTo(5, 14, 0);
        }
    }
}
