/*
 * Holds an asset component that serves as a lookup model, with every property set through the base
 * Entity's SetProperty. It carries a nullable local Id and a required server id, plus a user
 * profile connection id and asset and component path strings.
 */
using VelnoVel.Mobile.Core.Models;

namespace VelnoVel.Mobile.WorkManager.Models
{
	public class AssetComponent : Entity, ILookupModel
	{
		private string _assetPath;
		private string _code;
		private string _componentPath;
		private string _description;
		private int? _id;
		private long _serverId;
		private int? _userProfileConnectionId;

		public string Code
		{
			get
			{
				return _code;
			}

			set
			{
				SetProperty(ref _code, value);
			}
		}

		public string Description
		{
			get
			{
				return _description;
			}

			set
			{
				SetProperty(ref _description, value);
			}
		}

		public int? Id
		{
			get
			{
				return _id;
			}

			set
			{
				SetProperty(ref _id, value);
			}
		}

		/// <summary>
		/// Unlike Asset.ServerId this is a non-nullable long, so a value never assigned reads as 0.
		/// </summary>
		public long ServerId
		{
			get
			{
				return _serverId;
			}

			set
			{
				SetProperty(ref _serverId, value);
			}
		}

		public int? UserProfileConnectionId
		{
			get
			{
				return _userProfileConnectionId;
			}

			set
			{
				SetProperty(ref _userProfileConnectionId, value);
			}
		}

		public string AssetPath
		{
			get { return _assetPath; }
			set { SetProperty(ref _assetPath, value); }
		}

		public string ComponentPath
		{
			get { return _componentPath; }
			set { SetProperty(ref _componentPath, value); }
		}
	}
}
