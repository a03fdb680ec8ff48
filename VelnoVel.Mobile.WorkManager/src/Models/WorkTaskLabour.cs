/*
 * Holds one labour booking row as a bindable entity. Each stored property writes its backing field
 * through a base setter. The constructor registers LabourValidator with the instance's
 * ValidationMap, and WorkTaskLabourId exposes Id without adding a column. Local nullable ids (Id,
 * WorkOrderId, StaffMemberId, ParentId) are paired with server ids (ServerId, ServerWorkOrderId,
 * ServerStaffMemberId, ParentServerId).
 */
using System;
using VelnoVel.Core.Validations;
using VelnoVel.Mobile.Core.Models;
using VelnoVel.Mobile.WorkManager.Validators;
using SQLite;

namespace VelnoVel.Mobile.WorkManager.Models
{
	/// <summary>
	/// A labour booking of a work order, optionally under one of its tasks. Times are in minutes.
	/// The staff member's names and the server ids of the staff member, work order and parent task
	/// are not stored in the WorkTaskLabour table; the select fills them from joins.
	/// </summary>
	public class WorkTaskLabour : Entity, IDownloadModel
	{
		/// <summary>
		/// Each instance registers its validator when it is constructed, so every WorkTaskLabour
		/// carries LabourValidator in its ValidationMap.
		/// </summary>
		public WorkTaskLabour()
		{
			ValidationMap.Add<LabourValidator>();
		}

		private int _errorCount;
		private int _estimatedDurationInMinutes;
		private int? _id;
		private bool _myStaffMember;
		/// <summary>
		/// NormalTime and the three overtime fields are minute counts. For example, 1 h 30 min of
		/// normal time plus 45 min of first overtime is stored as NormalTime 90 and Overtime1 45.
		/// </summary>
		private int _normalTime;
		private int _overtime1;
		private int _overtime2;
		private int _overtime3;
		private int? _parentId;
		private long? _parentServerId;
		private bool _pendingDeletion;
		private DateTime? _performedOn;
		private long? _serverId;
		private long? _serverStaffMemberId;
		private long? _serverWorkOrderId;
		private string _staffMemberFirstName;
		private int? _staffMemberId;
		private string _staffMemberLastName;
		private int? _userProfileConnectionId;
		private int _version;
		private int? _workOrderId;

		public int ErrorCount
		{
			get { return _errorCount; }
			set { SetProperty(ref _errorCount, value); }
		}

		public int EstimatedDurationInMinutes
		{
			get { return _estimatedDurationInMinutes; }
			set { SetProperty(ref _estimatedDurationInMinutes, value); }
		}

		public int? Id
		{
			get { return _id; }
			set { SetProperty(ref _id, value); }
		}

		public bool MyStaffMember
		{
			get { return _myStaffMember; }
			set { SetProperty(ref _myStaffMember, value); }
		}

		public int NormalTime
		{
			get { return _normalTime; }
			set { SetProperty(ref _normalTime, value); }
		}

		public int Overtime1
		{
			get { return _overtime1; }
			set { SetProperty(ref _overtime1, value); }
		}

		public int Overtime2
		{
			get { return _overtime2; }
			set { SetProperty(ref _overtime2, value); }
		}

		public int Overtime3
		{
			get { return _overtime3; }
			set { SetProperty(ref _overtime3, value); }
		}

		public int? ParentId
		{
			get { return _parentId; }
			set { SetProperty(ref _parentId, value); }
		}

		public long? ParentServerId
		{
			get { return _parentServerId; }
			set { SetProperty(ref _parentServerId, value); }
		}

		public bool PendingDeletion
		{
			get { return _pendingDeletion; }
			set { SetProperty(ref _pendingDeletion, value); }
		}

		public DateTime? PerformedOn
		{
			get { return _performedOn; }
			// Unlike the other properties, PerformedOn goes through SetDateTimeProperty rather
			// than SetProperty, so any date handling the base applies reaches only this field.
			set { SetDateTimeProperty(ref _performedOn, value); }
		}

		public long? ServerId
		{
			get { return _serverId; }
			set { SetProperty(ref _serverId, value); }
		}

		public long? ServerStaffMemberId
		{
			get { return _serverStaffMemberId; }
			set { SetProperty(ref _serverStaffMemberId, value); }
		}

		public long? ServerWorkOrderId
		{
			get { return _serverWorkOrderId; }
			set { SetProperty(ref _serverWorkOrderId, value); }
		}

		public string StaffMemberFirstName
		{
			get { return _staffMemberFirstName; }
			set { SetProperty(ref _staffMemberFirstName, value); }
		}

		public int? StaffMemberId
		{
			get { return _staffMemberId; }
			// StaffMemberId is independent of the names and ServerStaffMemberId beside it. Setting
			// only StaffMemberId leaves those fields holding their old values until the row is
			// selected again.
			set { SetProperty(ref _staffMemberId, value); }
		}

		public string StaffMemberLastName
		{
			get { return _staffMemberLastName; }
			set { SetProperty(ref _staffMemberLastName, value); }
		}

		public int? UserProfileConnectionId
		{
			get { return _userProfileConnectionId; }
			set { SetProperty(ref _userProfileConnectionId, value); }
		}

		public int Version
		{
			get { return _version; }
			set { SetProperty(ref _version, value); }
		}

		public int? WorkOrderId
		{
			get { return _workOrderId; }
			set { SetProperty(ref _workOrderId, value); }
		}

		/// <summary>
		/// The local Id under another name; not a column.
		/// </summary>
		[Ignore]
		public int? WorkTaskLabourId => Id;
	}
}
