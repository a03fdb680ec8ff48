/*
 * Lookup record for a type of work. It carries the same Code, Description, ServerId and
 * UserProfileConnectionId as the other lookup models, plus a Class value, a user-defined state
 * server id and five Require flags. Each setter goes through the Entity base's SetProperty.
 */
using VelnoVel.Mobile.Core.Models;
using SQLite;

namespace VelnoVel.Mobile.WorkManager.Models
{
	public class LookupTypeOfWork : Entity, ILookupModel
	{
		private string _code;
		private string _description;
		private int? _id;
		private long _serverId;
		private int? _userProfileConnectionId;
		/// <summary>
		/// Nullable, so a row without a Class keeps null rather than 0.
		/// </summary>
		private int? _class;
		private long? _userDefinedStateServerId;
		/// <summary>
		/// Each Require flag is a bool? with three states: true, false, and null when no value was
		/// stored. Code that reads them has to decide how null counts.
		/// </summary>
		private bool? _requireFailedComponent;
		private bool? _requireFailureType;
		private bool? _requireFailure;
		private bool? _requireRootCause;
		private bool? _requireRepairType;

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

		public int? Class
		{
			get => _class;
			set => SetProperty(ref _class, value);
		}

		public long? UserDefinedStateServerId
		{
			get => _userDefinedStateServerId;
			set => SetProperty(ref _userDefinedStateServerId, value);
		}

		public bool? RequireFailedComponent
		{
			get => _requireFailedComponent;
			set => SetProperty(ref _requireFailedComponent, value);
		}

		public bool? RequireFailureType
		{
			get => _requireFailureType;
			set => SetProperty(ref _requireFailureType, value);
		}

		public bool? RequireFailure
		{
			get => _requireFailure;
			set => SetProperty(ref _requireFailure, value);
		}

		public bool? RequireRootCause
		{
			get => _requireRootCause;
			set => SetProperty(ref _requireRootCause, value);
		}

		public bool? RequireRepairType
		{
			get => _requireRepairType;
			set => SetProperty(ref _requireRepairType, value);
		}
	}
}
