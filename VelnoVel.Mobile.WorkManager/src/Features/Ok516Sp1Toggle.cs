/*
 * Feature toggle named "Configurability" whose Enabled asks Mxp.App.IsServerVersionLaterOrEqualTo
 * about 5.16.1, recomputed on every read.
 */
using VelnoVel.Mobile.Core;

namespace VelnoVel.Mobile.WorkManager.Features
{
	public class Ok516Sp1Toggle : IFeatureToggle
	{
		public const string ToggleName = "Configurability";

		public bool Enabled 
		{
            get
            {
                return Mxp.App.IsServerVersionLaterOrEqualTo(5, 16, 1);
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
