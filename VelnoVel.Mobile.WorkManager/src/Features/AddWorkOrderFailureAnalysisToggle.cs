/*
 * Feature toggle for adding failure analysis to work orders, checked against 5.13.4; Enabled looks
 * up the active connection's server version each time, while IsEnabled takes an explicit version
 * string for checking a server other than the active one.
 */
using VelnoVel.Mobile.Core;

namespace VelnoVel.Mobile.WorkManager.Features
{
    public class AddWorkOrderFailureAnalysisToggle : IFeatureToggle
    {
        public const string ToggleName = "AddWorkOrderFailureAnalysis";

        public bool Enabled
        {
            get
            {
                return IsEnabled(Mxp.App.State()?.ActiveUserProfileConnection?.ServerVersion);
            }

            // Setter is a no-op.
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
        /// Failure analysis working mode
        /// </summary>
        /// <param name="serverVersion"></param>
        /// <returns></returns>
        public bool IsEnabled(string serverVersion)
        {
            return serverVersion.IsVersionLaterOrEqualTo(5, 13, 4);
        }
    }
}
