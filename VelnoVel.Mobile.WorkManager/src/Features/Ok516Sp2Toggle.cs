/*
 * Feature toggle named "MandatoryDocuments" whose Enabled is recomputed on each read from
 * Mxp.App's server version check against 5.16.2; writes are ignored.
 */
using VelnoVel.Mobile.Core;

namespace VelnoVel.Mobile.WorkManager.Features
{
	public class Ok516Sp2Toggle : IFeatureToggle
	{
		public const string ToggleName = "MandatoryDocuments";

		public bool Enabled 
		{
            get
            {
                return Mxp.App.IsServerVersionLaterOrEqualTo(5, 16, 2);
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
