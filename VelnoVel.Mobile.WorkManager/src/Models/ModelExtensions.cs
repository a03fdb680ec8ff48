/*
 * Builds a WorkManagerContext from a UserProfileConnection's server, auth and sync fields.
 */
namespace VelnoVel.Mobile.WorkManager.Models
{
	public static class ModelExtensions
	{
		/// <summary>
		/// Reads Id.Value, so a connection whose Id is null throws InvalidOperationException here.
		/// </summary>
		public static WorkManagerContext ToWorkManagerContext(this UserProfileConnection userProfileConnection) => new WorkManagerContext(
			userProfileConnection.ServerUrl,
			userProfileConnection.ServerConnectionName,
			userProfileConnection.AuthTokenType,
			userProfileConnection.AuthAccessToken,
			userProfileConnection.AuthRefreshToken,
			userProfileConnection.Id.Value,
			userProfileConnection.IsLoggedIn,
			userProfileConnection.SyncProfileUrl,
			userProfileConnection.ServerVersion);
	}
}
