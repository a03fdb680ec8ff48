/*
 * Feature toggle named "WorkSignOffSignatureOptions" that asks Mxp.App on every read whether the
 * server version passes the 5.17.0 check; assignments to Enabled have no effect.
 */
using VelnoVel.Mobile.Core;

namespace VelnoVel.Mobile.WorkManager.Features
{
	public class Ok517Sp0Toggle : IFeatureToggle
	{
		public const string ToggleName = "WorkSignOffSignatureOptions";

		public bool Enabled 
		{
            get
            {
                return Mxp.App.IsServerVersionLaterOrEqualTo(5, 17, 0);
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
