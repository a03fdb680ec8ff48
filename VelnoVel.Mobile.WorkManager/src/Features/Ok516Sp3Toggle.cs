/*
 * Feature toggle named "Downtimes", on when Mxp.App's server version check against 5.16.3 passes;
 * the setter discards any assigned value.
 */
using VelnoVel.Mobile.Core;

namespace VelnoVel.Mobile.WorkManager.Features
{
	public class Ok516Sp3Toggle : IFeatureToggle
	{
		public const string ToggleName = "Downtimes";

		public bool Enabled 
		{
            get
            {
                return Mxp.App.IsServerVersionLaterOrEqualTo(5, 16, 3);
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
