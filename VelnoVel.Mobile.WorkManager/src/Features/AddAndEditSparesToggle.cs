/*
 * Feature toggle for adding and editing spares, on when the active connection's server version
 * passes IsVersionLaterOrEqualTo against 5.13.5, a lower threshold than the phase 2 toggle's
 * 5.14.0.
 */
using VelnoVel.Mobile.Core;

namespace VelnoVel.Mobile.WorkManager.Features
{
    public class AddAndEditSparesToggle : IFeatureToggle
    {
        public const string ToggleName = "CanAddAndEditSpares";

        public bool Enabled
        {
            get
            {
                return IsEnabled(Mxp.App.State()?.ActiveUserProfileConnection?.ServerVersion);
            }

            // Writes are ignored; Enabled is recomputed from the server version on each read.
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
        /// Add and edit spares features
        /// </summary>
        /// <param name="serverVersion"></param>
        /// <returns></returns>
        public bool IsEnabled(string serverVersion)
        {
            return serverVersion.IsVersionLaterOrEqualTo(5, 13, 5);
        }
    }
}
