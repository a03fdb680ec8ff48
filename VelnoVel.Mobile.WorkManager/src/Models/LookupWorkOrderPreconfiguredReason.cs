/*
 * Lookup record for a preconfigured work-order reason. Besides the common lookup fields it stores
 * a PreconfiguredReasonClassification and an optional SequenceNumber, all set through the Entity
 * base's SetProperty.
 */
using VelnoVel.Mobile.Core.Models;
using SQLite;

namespace VelnoVel.Mobile.WorkManager.Models
{
	public class LookupWorkOrderPreconfiguredReason : Entity, ILookupModel
	{
		private string _code;
		private string _description;
		private int? _id;
		/// <summary>
		/// Not nullable, so an instance never assigned a Classification holds the enum's default
		/// value.
		/// </summary>
		private PreconfiguredReasonClassification _classification;
		private long _serverId;
		private int? _userProfileConnectionId;
		/// <summary>
		/// Null when no sequence number is stored.
		/// </summary>
		private int? _sequenceNumber;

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

		public PreconfiguredReasonClassification Classification
		{
			get => _classification;
			set => SetProperty(ref _classification, value);
		}

		public int? SequenceNumber
		{
			get => _sequenceNumber;
			set => SetProperty(ref _sequenceNumber, value);
		}

		public int? UserProfileConnectionId
		{
			get => _userProfileConnectionId;
			set => SetProperty(ref _userProfileConnectionId, value);
		}
	}
}
