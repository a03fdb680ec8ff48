/*
 * Describes one work order task kept in the local SQLite-net store: a main task, a sub task or a
 * follow-up task, with its asset, component, meter and monitoring-point details and its completion
 * results. Most members are stored columns set through the base class's SetProperty. Members
 * marked Ignore are either derived from stored values (GroupKey, TaskType, UniqueDescription and
 * the Is and Has flags) or in-memory counts and state that callers must fill after loading. The
 * constructor registers WorkTaskValidator, and WorkOrderSyncPackage.FlowServerWorkOrderIdToDetails
 * writes ServerWorkOrderId on the tasks in a sync package.
 */
using System;
using Newtonsoft.Json;
using VelnoVel.Mobile.Core.Models;
using VelnoVel.Core.Validations;
using VelnoVel.Mobile.WorkManager.Validators;
using SQLite;

namespace VelnoVel.Mobile.WorkManager.Models
{
	public class WorkTask : Entity
	{
		public WorkTask()
		{
			// Registers WorkTaskValidator through the Entity base's ValidationMap on every
			// construction, including instances created without further setup.
			ValidationMap.Add<WorkTaskValidator>();
		}

		private string _assetPath;
		private string _assetSeqNumPath;
		private string _assetTaskCode;
		private string _assetTaskDescription;
		private string _assetTaskDescriptionLong;
		private long? _assetTaskId;
		private short? _assetTaskSequenceNumber;
		private DateTime? _completedOn;
		private double? _completedOnMeterReading;
		private string _componentPath;
		private string _componentSeqNumPath;
		private int _errorCount;
		/// <summary>
		/// This field, _isActivated, _sparesCount and _subTaskCount back properties marked Ignore,
		/// so their values live only in memory and start at false or zero after a load.
		/// </summary>
		private int _followupTaskCount;
		private long? _followUpTaskId;
		private short? _followUpTaskSequenceNumber;
		private bool? _followUpTaskTriggerWhenLower1Exceeded;
		private bool? _followUpTaskTriggerWhenLower2Exceeded;
		private bool? _followUpTaskTriggerWhenUpper1Exceeded;
		private bool? _followUpTaskTriggerWhenUpper2Exceeded;
		private long? _followUpWorkOrderId;
		private int? _id;
		private bool? _inspectionPassed;
		private bool _isActivated;
		private bool? _isComplete;

		private bool? _isReadingRequired;

		private string _meterReadingUnitOfMeasurementCode;
		private double? _monitoringPointLowerCriticalBound;
		private double? _monitoringPointLowerWarningBound;
		private long? _monitoringPointReadingId;
		private double? _monitoringPointReadingValue;
		private bool? _monitoringPointTypeBoundsBasedOnReferenceValue;
		private bool? _monitoringPointTypeHasLowerCriticalBound;
		private bool? _monitoringPointTypeHasLowerWarningBound;
		private bool? _monitoringPointTypeHasUpperCriticalBound;
		private bool? _monitoringPointTypeHasUpperWarningBound;
		private string _monitoringPointUnitOfMeasurementCode;
		private double? _monitoringPointUpperCriticalBound;
		private double? _monitoringPointUpperWarningBound;
		private string _notes;
		private int? _parentId;
		private bool _pendingDeletion;

		private short? _sequenceNumber;
		private long _serverId;
		private long _serverWorkOrderId;
		private int _sparesCount;
		private int _subTaskCount;
		private long? _subTaskId;
		private short? _subTaskSequenceNumber;
		private string _taskAssetBarcode;
		private string _taskAssetCode;
		private string _taskAssetDescription;
		private string _taskComponentCode;
		private string _taskComponentDescription;
		private bool? _taskIsInspection;
		private bool? _taskIsMandatory;
		private bool? _taskIsNonUsageBasedReadingRequired;
		private string _taskMeterCode;
		private string _taskMeterDescription;
		private long? _taskMeterId;
		private string _taskMonitoringPointCode;
		private string _taskMonitoringPointDescription;
		private long? _taskMonitoringPointId;
		private int? _taskSchedulingKind;
		private int? _taskSchedulingMethod;
		private int _userProfileConnectionId;

		private int _version;

		private string _workOrderCode;

		public string AssetPath
		{
			get { return _assetPath; }
			set { SetProperty(ref _assetPath, value); }
		}

		public string AssetSeqNumPath
		{
			get { return _assetSeqNumPath; }
			set { SetProperty(ref _assetSeqNumPath, value); }
		}

		public string AssetTaskCode
		{
			get { return _assetTaskCode; }
			set { SetProperty(ref _assetTaskCode, value); }
		}

		public string AssetTaskDescription
		{
			get { return _assetTaskDescription; }
			set { SetProperty(ref _assetTaskDescription, value); }
		}

		public string AssetTaskDescriptionLong
		{
			get { return _assetTaskDescriptionLong; }
			set { SetProperty(ref _assetTaskDescriptionLong, value); }
		}

		public long? AssetTaskId
		{
			get { return _assetTaskId; }
			set { SetProperty(ref _assetTaskId, value); }
		}

		public short? AssetTaskSequenceNumber
		{
			get { return _assetTaskSequenceNumber; }
			set { SetProperty(ref _assetTaskSequenceNumber, value); }
		}

		/// <summary>
		/// The only DateTime property here and the only setter that uses the base class's
		/// SetDateTimeProperty instead of SetProperty.
		/// </summary>
		public DateTime? CompletedOn
		{
			get { return _completedOn; }
			set { SetDateTimeProperty(ref _completedOn, value); }
		}

		public double? CompletedOnMeterReading
		{
			get { return _completedOnMeterReading; }
			set { SetProperty(ref _completedOnMeterReading, value); }
		}

		public string ComponentPath
		{
			get { return _componentPath; }
			set { SetProperty(ref _componentPath, value); }
		}

		public string ComponentSeqNumPath
		{
			get { return _componentSeqNumPath; }
			set { SetProperty(ref _componentSeqNumPath, value); }
		}

		public int ErrorCount
		{
			get { return _errorCount; }
			set { SetProperty(ref _errorCount, value); }
		}

		/// <summary>
		/// Not stored; it stays 0 after a load until set, and IsExpandable depends on it.
		/// </summary>
		[Ignore]
		public int FollowupTaskCount
		{
			get { return _followupTaskCount; }
			set { SetProperty(ref _followupTaskCount, value); }
		}

		public long? FollowUpTaskId
		{
			get { return _followUpTaskId; }
			set { SetProperty(ref _followUpTaskId, value); }
		}

		public short? FollowUpTaskSequenceNumber
		{
			get { return _followUpTaskSequenceNumber; }
			set { SetProperty(ref _followUpTaskSequenceNumber, value); }
		}

		/// <summary>
		/// These four nullable flags, like the monitoring-point bounds below, are plain stored
		/// values; no member of this class reads or compares them.
		/// </summary>
		public bool? FollowUpTaskTriggerWhenLower1Exceeded
		{
			get { return _followUpTaskTriggerWhenLower1Exceeded; }
			set { SetProperty(ref _followUpTaskTriggerWhenLower1Exceeded, value); }
		}

		public bool? FollowUpTaskTriggerWhenLower2Exceeded
		{
			get { return _followUpTaskTriggerWhenLower2Exceeded; }
			set { SetProperty(ref _followUpTaskTriggerWhenLower2Exceeded, value); }
		}

		public bool? FollowUpTaskTriggerWhenUpper1Exceeded
		{
			get { return _followUpTaskTriggerWhenUpper1Exceeded; }
			set { SetProperty(ref _followUpTaskTriggerWhenUpper1Exceeded, value); }
		}

		public bool? FollowUpTaskTriggerWhenUpper2Exceeded
		{
			get { return _followUpTaskTriggerWhenUpper2Exceeded; }
			set { SetProperty(ref _followUpTaskTriggerWhenUpper2Exceeded, value); }
		}

		public long? FollowUpWorkOrderId
		{
			get { return _followUpWorkOrderId; }
			set { SetProperty(ref _followUpWorkOrderId, value); }
		}

		/// <summary>
		/// Joins UserProfileConnectionId, ParentId and Id with underscores, and a null ParentId or
		/// Id adds nothing: connection 3, no parent and id 17 give "3__17".
		/// </summary>
		[Ignore]
		public string GroupKey
		{
			get { return UserProfileConnectionId + "_" + ParentId + "_" + Id; }
		}

		/// <summary>
		/// A barcode that is null, empty or only whitespace counts as absent.
		/// </summary>
		[Ignore]
		public bool HasTaskAssetBarcode => !string.IsNullOrWhiteSpace(TaskAssetBarcode);

		/// <summary>
		/// Nullable int id, kept apart from the long ServerId, which defaults to 0 rather than
		/// null.
		/// </summary>
		public int? Id
		{
			get { return _id; }
			set { SetProperty(ref _id, value); }
		}

		public bool? InspectionPassed
		{
			get { return _inspectionPassed; }
			set { SetProperty(ref _inspectionPassed, value); }
		}

		/// <summary>
		/// Not stored, so every loaded task starts with this false.
		/// </summary>
		[Ignore]
		public bool IsActivated
		{
			get { return _isActivated; }
			set { SetProperty(ref _isActivated, value); }
		}

		public bool? IsComplete
		{
			get { return _isComplete; }
			set { SetProperty(ref _isComplete, value); }
		}

		/// <summary>
		/// True when either count is above zero. Both counts are Ignore members, so a freshly
		/// loaded task reads false until a caller sets them.
		/// </summary>
		[Ignore]
		public bool IsExpandable => SubTaskCount > 0 || FollowupTaskCount > 0;

		/// <summary>
		/// Checks only FollowUpTaskId, so a task with both SubTaskId and FollowUpTaskId reads true
		/// here and also for IsSubTask, while TaskType calls it a sub task.
		/// </summary>
		[Ignore]
		public bool IsFollowUpTask => FollowUpTaskId.HasValue;

		/// <summary>
		/// True only when neither SubTaskId nor FollowUpTaskId has a value, which matches TaskType
		/// returning MainTask.
		/// </summary>
		[Ignore]
		public bool IsMainTask => !SubTaskId.HasValue && !FollowUpTaskId.HasValue;

		public bool? IsReadingRequired
		{
			get { return _isReadingRequired; }
			set { SetProperty(ref _isReadingRequired, value); }
		}

		[Ignore]
		public bool IsSubTask => SubTaskId.HasValue;

		public string MeterReadingUnitOfMeasurementCode
		{
			get { return _meterReadingUnitOfMeasurementCode; }
			set { SetProperty(ref _meterReadingUnitOfMeasurementCode, value); }
		}

		/// <summary>
		/// Lower and upper critical and warning bounds come with the matching
		/// MonitoringPointTypeHas flags, which record whether each bound applies.
		/// </summary>
		public double? MonitoringPointLowerCriticalBound
		{
			get { return _monitoringPointLowerCriticalBound; }
			set { SetProperty(ref _monitoringPointLowerCriticalBound, value); }
		}

		public double? MonitoringPointLowerWarningBound
		{
			get { return _monitoringPointLowerWarningBound; }
			set { SetProperty(ref _monitoringPointLowerWarningBound, value); }
		}

		public long? MonitoringPointReadingId
		{
			get { return _monitoringPointReadingId; }
			set { SetProperty(ref _monitoringPointReadingId, value); }
		}

		public double? MonitoringPointReadingValue
		{
			get { return _monitoringPointReadingValue; }
			set { SetProperty(ref _monitoringPointReadingValue, value); }
		}

		public bool? MonitoringPointTypeBoundsBasedOnReferenceValue
		{
			get { return _monitoringPointTypeBoundsBasedOnReferenceValue; }
			set { SetProperty(ref _monitoringPointTypeBoundsBasedOnReferenceValue, value); }
		}

		public bool? MonitoringPointTypeHasLowerCriticalBound
		{
			get { return _monitoringPointTypeHasLowerCriticalBound; }
			set { SetProperty(ref _monitoringPointTypeHasLowerCriticalBound, value); }
		}

		public bool? MonitoringPointTypeHasLowerWarningBound
		{
			get { return _monitoringPointTypeHasLowerWarningBound; }
			set { SetProperty(ref _monitoringPointTypeHasLowerWarningBound, value); }
		}

		public bool? MonitoringPointTypeHasUpperCriticalBound
		{
			get { return _monitoringPointTypeHasUpperCriticalBound; }
			set { SetProperty(ref _monitoringPointTypeHasUpperCriticalBound, value); }
		}

		public bool? MonitoringPointTypeHasUpperWarningBound
		{
			get { return _monitoringPointTypeHasUpperWarningBound; }
			set { SetProperty(ref _monitoringPointTypeHasUpperWarningBound, value); }
		}

		public string MonitoringPointUnitOfMeasurementCode
		{
			get { return _monitoringPointUnitOfMeasurementCode; }
			set { SetProperty(ref _monitoringPointUnitOfMeasurementCode, value); }
		}

		public double? MonitoringPointUpperCriticalBound
		{
			get { return _monitoringPointUpperCriticalBound; }
			set { SetProperty(ref _monitoringPointUpperCriticalBound, value); }
		}

		public double? MonitoringPointUpperWarningBound
		{
			get { return _monitoringPointUpperWarningBound; }
			set { SetProperty(ref _monitoringPointUpperWarningBound, value); }
		}

		public string Notes
		{
			get { return _notes; }
			// Blank input such as "" or "   " is stored as null, so a null check is enough to find
			// tasks without notes; other text is kept untrimmed.
			set { SetProperty(ref _notes, string.IsNullOrWhiteSpace(value) ? null : value); }
		}

		public int? ParentId
		{
			get { return _parentId; }
			set { SetProperty(ref _parentId, value); }
		}

		public bool PendingDeletion
		{
			get { return _pendingDeletion; }
			set { SetProperty(ref _pendingDeletion, value); }
		}

		public short? SequenceNumber
		{
			get { return _sequenceNumber; }
			set { SetProperty(ref _sequenceNumber, value); }
		}

		public long ServerId
		{
			get { return _serverId; }
			set { SetProperty(ref _serverId, value); }
		}

		/// <summary>
		/// Filled from the owning work order's server id by
		/// WorkOrderSyncPackage.FlowServerWorkOrderIdToDetails; outside such a package it keeps the
		/// value it was given, 0 by default.
		/// </summary>
		public long ServerWorkOrderId
		{
			get { return _serverWorkOrderId; }
			set { SetProperty(ref _serverWorkOrderId, value); }
		}

		/// <summary>
		/// Not stored; like SubTaskCount below, it reads 0 after a load until a caller sets it.
		/// </summary>
		[Ignore]
		public int SparesCount
		{
			get { return _sparesCount; }
			set { SetProperty(ref _sparesCount, value); }
		}

		[Ignore]
		public int SubTaskCount
		{
			get { return _subTaskCount; }
			set { SetProperty(ref _subTaskCount, value); }
		}

		public long? SubTaskId
		{
			get { return _subTaskId; }
			set { SetProperty(ref _subTaskId, value); }
		}

		public short? SubTaskSequenceNumber
		{
			get { return _subTaskSequenceNumber; }
			set { SetProperty(ref _subTaskSequenceNumber, value); }
		}

		public string TaskAssetBarcode
		{
			get { return _taskAssetBarcode; }
			set { SetProperty(ref _taskAssetBarcode, value); }
		}

		public string TaskAssetCode
		{
			get { return _taskAssetCode; }
			set { SetProperty(ref _taskAssetCode, value); }
		}

		public string TaskAssetDescription
		{
			get { return _taskAssetDescription; }
			set { SetProperty(ref _taskAssetDescription, value); }
		}

		public string TaskComponentCode
		{
			get { return _taskComponentCode; }
			set { SetProperty(ref _taskComponentCode, value); }
		}

		public string TaskComponentDescription
		{
			get { return _taskComponentDescription; }
			set { SetProperty(ref _taskComponentDescription, value); }
		}

		public bool? TaskIsInspection
		{
			get { return _taskIsInspection; }
			set { SetProperty(ref _taskIsInspection, value); }
		}

		public bool? TaskIsMandatory
		{
			get { return _taskIsMandatory; }
			set { SetProperty(ref _taskIsMandatory, value); }
		}

		public bool? TaskIsNonUsageBasedReadingRequired
		{
			get { return _taskIsNonUsageBasedReadingRequired; }
			set { SetProperty(ref _taskIsNonUsageBasedReadingRequired, value); }
		}

		public string TaskMeterCode
		{
			get { return _taskMeterCode; }
			set { SetProperty(ref _taskMeterCode, value); }
		}

		public string TaskMeterDescription
		{
			get { return _taskMeterDescription; }
			set { SetProperty(ref _taskMeterDescription, value); }
		}

		public long? TaskMeterId
		{
			get { return _taskMeterId; }
			set { SetProperty(ref _taskMeterId, value); }
		}

		public string TaskMonitoringPointCode
		{
			get { return _taskMonitoringPointCode; }
			set { SetProperty(ref _taskMonitoringPointCode, value); }
		}

		public string TaskMonitoringPointDescription
		{
			get { return _taskMonitoringPointDescription; }
			set { SetProperty(ref _taskMonitoringPointDescription, value); }
		}

		public long? TaskMonitoringPointId
		{
			get { return _taskMonitoringPointId; }
			set { SetProperty(ref _taskMonitoringPointId, value); }
		}

		public int? TaskSchedulingKind
		{
			get { return _taskSchedulingKind; }
			set { SetProperty(ref _taskSchedulingKind, value); }
		}

		public int? TaskSchedulingMethod
		{
			get { return _taskSchedulingMethod; }
			set { SetProperty(ref _taskSchedulingMethod, value); }
		}

		/// <summary>
		/// Checks SubTaskId first and FollowUpTaskId second, so a task with both ids is a SubTask
		/// and a task with neither is a MainTask.
		/// </summary>
		[Ignore]
		public TaskType TaskType =>
			IsSubTask ? TaskType.SubTask : IsFollowUpTask ? TaskType.FollowupTask : TaskType.MainTask;

		/// <summary>
		/// Returns AssetTaskCode alone when TaskAssetCode is null or empty, otherwise both joined
		/// by " | ": "A1" and "P-7" give "A1 | P-7". A whitespace-only TaskAssetCode is not treated
		/// as empty, and a null AssetTaskCode yields null or " | P-7".
		/// </summary>
		[Ignore]
		public string UniqueDescription
		{
			get
			{
				if (string.IsNullOrEmpty(TaskAssetCode))
				{
					return AssetTaskCode;
				}
				else
				{
					return AssetTaskCode + " | " + TaskAssetCode;
				}
			}
		}

		/// <summary>
		/// Part of GroupKey; here it is an ordinary column, not a key.
		/// </summary>
		public int UserProfileConnectionId
		{
			get { return _userProfileConnectionId; }
			set { SetProperty(ref _userProfileConnectionId, value); }
		}

		public int Version
		{
			get { return _version; }
			set { SetProperty(ref _version, value); }
		}

		public string WorkOrderCode
		{
			get { return _workOrderCode; }
			set { SetProperty(ref _workOrderCode, value); }
		}
	}
}
