/*
 * Feature toggle, registered under the name "OK514SP1Toggle", that is on when the active
 * connection's server version passes IsVersionLaterOrEqualTo against 5.14.1; IsEnabled also
 * accepts an explicit version.
 */
using VelnoVel.Mobile.Core;

namespace VelnoVel.Mobile.WorkManager.Features
{
	public class Ok514Sp1Toggle : IFeatureToggle
	{
		public const string ToggleName = "OK514SP1Toggle";

		public bool Enabled 
		{
			get
			{
				return IsEnabled(Mxp.App.State()?.ActiveUserProfileConnection?.ServerVersion);
			}

			// Setter ignored.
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
		/// Type of work support
		/// </summary>
		/// <param name="serverVersion"></param>
		/// <returns></returns>
		public bool IsEnabled(string serverVersion)
		{
            return serverVersion.IsVersionLaterOrEqualTo(5, 14, 1);
		}
	}
}
