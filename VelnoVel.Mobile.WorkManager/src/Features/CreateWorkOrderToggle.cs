/*
 * Feature toggle for creating work orders that hands the 5.13.3 version check to Mxp.App and,
 * unlike the string-based toggles, has no IsEnabled method for an arbitrary version.
 */
using VelnoVel.Mobile.Core;

namespace VelnoVel.Mobile.WorkManager.Features
{
    public class CreateWorkOrderToggle : IFeatureToggle
    {
        public const string ToggleName = "CreateWorkOrder";

        public bool Enabled
        {
            get
            {
                return Mxp.App.IsServerVersionLaterOrEqualTo(5, 13, 3);
            }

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
    }
}
