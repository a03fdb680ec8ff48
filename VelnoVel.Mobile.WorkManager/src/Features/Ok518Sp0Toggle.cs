/*
 * Feature toggle named "ServerTemporaryFileUpload", enabled by Mxp.App's server version check
 * against 5.18.0 and ignoring writes to Enabled.
 */
using VelnoVel.Mobile.Core;

namespace VelnoVel.Mobile.WorkManager.Features
{
	public class Ok518Sp0Toggle : IFeatureToggle
	{
		public const string ToggleName = "ServerTemporaryFileUpload";

		public bool Enabled 
		{
			get
			{
                return Mxp.App.IsServerVersionLaterOrEqualTo(5, 18, 0);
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
