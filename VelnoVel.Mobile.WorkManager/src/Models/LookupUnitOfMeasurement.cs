/*
 * Lookup record for a unit of measurement, holding Code, Description, ServerId and the owning
 * UserProfileConnectionId, each set through the Entity base's SetProperty.
 */
using VelnoVel.Mobile.Core.Models;
using SQLite;

namespace VelnoVel.Mobile.WorkManager.Models
{
	/// <summary>
	/// Being an ILookupModel lets it be stamped by SetUserProfileConnectionId and compared or
	/// merged on Code and Description only.
	/// </summary>
	public class LookupUnitOfMeasurement : Entity, ILookupModel
	{
		private string _code;
		private string _description;
		private int? _id;
		private long _serverId;
		private int? _userProfileConnectionId;

		public string Code
		{
			get => _code;
			set => SetProperty(ref _code, value);
		}

		public string Description
		{
			get => _description;
			set => SetProperty(ref _description, value);
		}

		public int? Id
		{
			get => _id;
			set => SetProperty(ref _id, value);
		}

		public long ServerId
		{
			get => _serverId;
			set => SetProperty(ref _serverId, value);
		}

		public int? UserProfileConnectionId
		{
			get => _userProfileConnectionId;
			set => SetProperty(ref _userProfileConnectionId, value);
		}
	}
}
