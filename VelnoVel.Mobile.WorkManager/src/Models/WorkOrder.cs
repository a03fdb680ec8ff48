/*
 * Models a single work order as a row of the WorkOrders SQLite-net table, keeping each value in a
 * private field that every setter writes through the base SetProperty or SetDateTimeProperty. The
 * constructor registers the model and its validator with ValidationMap and gives MobileStatus and
 * IsMine their starting values. A few members are computed on read instead of stored: CanSync from
 * the server and asset identifiers, Progress from WorkStartedOn, CompleteBy, CompletedOn and
 * MobileStatus, and Description and StaffDescription from text fields. The Can*Feedback methods
 * combine IsMine with MobileStatus to decide which actions are offered, and ToAsset copies the
 * asset fields into a new Asset.
 */
using VelnoVel.Core.Validations;
using VelnoVel.Mobile.WorkManager.Validators;
using SQLite;
using System;
using VelnoVel.Mobile.Core.Models;
using VelnoVel.Mobile.Core;

namespace VelnoVel.Mobile.WorkManager.Models
{
    /// <summary>
    /// Every non-[Ignore] property is a column of the WorkOrders table. Adding a property without
    /// [Ignore] adds a column, and renaming one changes the column name used by SQLite-net.
    /// </summary>
    [Table("WorkOrders")]
    public class WorkOrder : Entity, IDownloadModel
    {
        /// <summary>
        /// Each field backs the property of the same name and is passed by ref, so the base
        /// SetProperty or SetDateTimeProperty can write it. Nullable types mark values that may be
        /// absent. Plain int and bool fields such as _errorCount and _isMine read as 0 and false
        /// until something sets them.
        /// </summary>
        private bool? _approved;
        private string _approvedByUserCode;
        private string _approvedByUserDescription;
        private DateTime? _approvedOn;
        /// <summary>
        /// _assetBarcode, _assetLookupFreeText and _serverAssetId, together with _serverId, are the
        /// four fields CanSync reads. Any one of them being present is enough for an order to sync.
        /// </summary>
        private string _assetBarcode;
        private string _assetCode;
        private string _assetDescription;
        private string _assetGeoLocation;
        private string _assetLocationGeoLocation;
        private string _assetLookupFreeText;
        private string _assetSerialNumber;
        private string _assetTreePath;
        /// <summary>
        /// _clientSignature holds raw bytes or null. Nothing in this class checks its length or
        /// content before it is stored in memory.
        /// </summary>
        private byte[] _clientSignature;
        private string _clientSignatureName;
        private string _code;
        private DateTime? _completeBy;
        private DateTime? _completedOn;
        private string _contact;
        private string _contractorWorkPerformed;
        private string _costCentreCode;
        private string _costCentreDescription;
        private string _documentsWaiverSummary;
        /// <summary>
        /// _durationInDays is an int?, and Progress does not use it. Progress works only from
        /// dates, so a duration here never shifts the percentage.
        /// </summary>
        private int? _durationInDays;
        private string _email;
        /// <summary>
        /// _errorCount starts at 0, and no member of this class changes it. Only outside code
        /// writes it, through ErrorCount.
        /// </summary>
        private int _errorCount;
        private int? _estimatedDowntimeInMinutes;
        private int? _estimatedDurationInMinutes;
        private string _eventCode;
        private string _eventDescription;
        private string _eventWorkOrdersEventCode;
        private string _eventWorkOrdersEventDescription;
        private string _failedComponentCode;
        private string _failedComponentDescription;
        /// <summary>
        /// Several lookups, such as failed component, failure, failure type, repair type, root
        /// cause and type of work, keep both a local int id and a server long id. These two can
        /// differ, so the right one must be used for local joins and the other for sync.
        /// </summary>
        private int? _failedComponentId;
        /// <summary>
        /// Server ids use long while local ids use int. The two halves of each pair therefore have
        /// different ranges and cannot be swapped for one another.
        /// </summary>
        private long? _failedComponentServerId;
        private string _failureCode;
        private string _failureDescription;
        private int? _failureId;
        private long? _failureServerId;
        private string _failureTypeCode;
        private string _failureTypeDescription;
        private int? _failureTypeId;
        private long? _failureTypeServerId;
        private string _generalLedgerCode;
        private string _generalLedgerDescription;
        private string _geographicDataEndPosition;
        private double? _geographicDataLength;
        private string _geographicDataMeasurementUnitCode;
        private string _geographicDataMeasurementUnitDescription;
        private string _geographicDataNotes;
        private string _geographicDataReferenceAssetCode;
        private string _geographicDataReferenceAssetDescription;
        private string _geographicDataStartPosition;
        private string _geoLocation;
        /// <summary>
        /// HasBeenPausedCount and HasBeenResumedCount are plain counters. Nothing in this class
        /// increments them when the status changes.
        /// </summary>
        private int _hasBeenPausedCount;
        private int _hasBeenResumedCount;
        /// <summary>
        /// HasChanges is only set from outside. Changing a property here does not set it.
        /// </summary>
        private bool _hasChanges;
        /// <summary>
        /// _id is nullable, so an order that has no local id reads as null rather than 0.
        /// </summary>
        private int? _id;
        private string _importanceCode;
        private string _importanceDescription;
        private int? _importanceWeight;
        private string _intervalCode;
        private bool? _investigated;
        private string _investigatedByUserCode;
        private string _investigatedByUserDescription;
        private DateTime? _investigatedOn;
        private bool? _isActive;
        private bool _isMine;
        private bool? _isPermitRequired;
        private bool? _isScheduled;
        private bool _isSelected;
        private DateTime? _latestStartedResumedDate;
        private string _locationCode;
        private string _locationDescription;
        /// <summary>
        /// _mobileStatus starts as the enum's default value, and the constructor then assigns
        /// NotStarted through the MobileStatus property.
        /// </summary>
        private MobileStatus _mobileStatus;
        private int? _motionType;
        private string _motionTypeDescription;
        /// <summary>
        /// Because of the Notes setter, _notes only ever holds null or text that contains at least
        /// one non-whitespace character. It never holds an empty or blank string.
        /// </summary>
        private string _notes;
        private int? _numberOfTimesScheduled;
        private string _originatorContactCode;
        private string _parentWorkOrderCode;
        private string _parentWorkOrderDescription;
        private string _permitNumber;
        private string _phone;
        private int? _planningAndSchedulingStatus;
        private double? _priority;
        private double? _progressPercentage;
        private string _proposalNumber;
        private DateTime? _receivedOn;
        private string _repairTypeCode;
        private string _repairTypeDescription;
        private int? _repairTypeId;
        private long? _repairTypeServerId;
        private string _requester;
        private DateTime? _requiredBy;
        private string _rootCauseCode;
        private string _rootCauseDescription;
        private int? _rootCauseId;
        private long? _rootCauseServerId;
        private string _sectionCode;
        private string _sectionDescription;
        private long? _serverAssetId;
        private long? _serverId;
        private long? _serverSiteId;
        private long? _serverStaffId;
        private long? _serverWorkOrderStatusId;
        private string _serviceLevelAgreementCode;
        private byte[] _signature;
        private string _signatureName;
        private string _siteAddressLine1;
        private string _siteAddressLine2;
        private string _siteAddressLine3;
        private string _siteCode;
        private string _siteContact1;
        private string _siteContact1Email;
        private string _siteContact1Mobile;
        private string _siteContact1Phone;
        private string _siteContact2;
        private string _siteContact2Email;
        private string _siteContact2Mobile;
        private string _siteContact2Phone;
        private string _siteDescription;
        private string _siteEmail;
        private string _siteGeoLocation;
        private string _sitePhone;
        private int _sparesCount;
        private string _staffCode;
        private string _staffFirstName;
        private int? _staffId;
        private string _staffLastName;
        private DateTime? _startOnDate;
        private string _taskClassification1ValueCode;
        private string _taskClassification1ValueDescription;
        private string _taskClassification2ValueCode;
        private string _taskClassification2ValueDescription;
        private string _taskClassification3ValueCode;
        private string _taskClassification3ValueDescription;
        private string _taskClassification4ValueCode;
        private string _taskClassification4ValueDescription;
        private string _taskClassification5ValueCode;
        private string _taskClassification5ValueDescription;
        private string _taskClassification6ValueCode;
        private string _taskClassification6ValueDescription;
        private string _taskClassification7ValueCode;
        private string _taskClassification7ValueDescription;
        private string _taskClassification8ValueCode;
        private string _taskClassification8ValueDescription;
        private string _tradeCode;
        private string _tradeDescription;
        private string _typeOfWorkCode;
        private string _typeOfWorkDescription;
        private int? _typeOfWorkId;
        private long? _typeOfWorkServerId;
        private int _userProfileConnectionId;
        private int _version;
        private string _workClassification1ValueCode;
        private string _workClassification1ValueDescription;
        private string _workClassification2ValueCode;
        private string _workClassification2ValueDescription;
        private string _workClassification3ValueCode;
        private string _workClassification3ValueDescription;
        private string _workClassification4ValueCode;
        private string _workClassification4ValueDescription;
        private string _workClassification5ValueCode;
        private string _workClassification5ValueDescription;
        private int _workOrderDowntimesCount;
        private int? _workOrderStatusBaseStatus;
        private string _workOrderStatusCode;
        private string _workOrderStatusDescription;
        private string _workRequired;
        private DateTime? _workStartedOn;

        /// <summary>
        /// Both this model and WorkOrderValidator are registered in ValidationMap, so validation of
        /// a work order draws on the two of them.
        /// </summary>
        public WorkOrder()
        {
            // These registrations run on every construction, not once per type. Every order that
            // is built repeats them, including each row that SQLite-net materializes through this
            // parameterless constructor.
            ValidationMap.Add<WorkOrder>();
            ValidationMap.Add<WorkOrderValidator>();
            // A newly built order starts as NotStarted and owned by this user. Rows read back from
            // storage or downloads may then overwrite both values.
            MobileStatus = MobileStatus.NotStarted;
            // IsMine is assigned through the property rather than the field, so the constructor's
            // defaults take the same SetProperty path as any later change.
            IsMine = true;
        }

        /// <summary>
        /// Id is the local row key, while ServerId is the server's identity. A null ServerId lets
        /// CanSync still pass through the asset fields.
        /// </summary>
        public int? Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        /// <summary>
        /// ServerId is a long? and is independent of Id. CanSync needs only this value to be
        /// non-null, so an order the server knows can sync even when it has no asset data.
        /// </summary>
        public long? ServerId
        {
            get => _serverId;
            set => SetProperty(ref _serverId, value);
        }

        /// <summary>
        /// Approved, Investigated, IsActive, IsPermitRequired and IsScheduled are all bool?. Each
        /// has three states: null for not set, and true or false once known.
        /// </summary>
        public bool? Approved
        {
            get => _approved;
            set => SetProperty(ref _approved, value);
        }

        public string ApprovedByUserCode
        {
            get => _approvedByUserCode;
            set => SetProperty(ref _approvedByUserCode, value);
        }

        public string ApprovedByUserDescription
        {
            get => _approvedByUserDescription;
            set => SetProperty(ref _approvedByUserDescription, value);
        }

        public DateTime? ApprovedOn
        {
            get => _approvedOn;
            set => SetProperty(ref _approvedOn, value);
        }

        /// <summary>
        /// AssetBarcode is stored exactly as given, without the blank-to-null rule. A
        /// whitespace-only barcode fails the CanSync test, yet ToAsset still copies it unchanged
        /// into Asset.Barcode.
        /// </summary>
        public string AssetBarcode
        {
            get => _assetBarcode;
            set => SetProperty(ref _assetBarcode, value);
        }

        /// <summary>
        /// AssetCode is copied to Asset.Code but is not one of CanSync's four tests. An order with
        /// only an asset code, and no server ids, barcode or free text, stays local.
        /// </summary>
        public string AssetCode
        {
            get => _assetCode;
            set => SetProperty(ref _assetCode, value);
        }

        /// <summary>
        /// AssetDescription is copied into Asset.Description, and it affects neither CanSync nor
        /// FetchedOnline.
        /// </summary>
        public string AssetDescription
        {
            get => _assetDescription;
            set => SetProperty(ref _assetDescription, value);
        }

        /// <summary>
        /// ToAsset does not copy AssetGeoLocation, AssetLocationGeoLocation, AssetSerialNumber or
        /// AssetTreePath. The Asset it builds therefore lacks all four.
        /// </summary>
        public string AssetGeoLocation
        {
            get => _assetGeoLocation;
            set => SetProperty(ref _assetGeoLocation, value);
        }

        public string AssetLocationGeoLocation
        {
            get => _assetLocationGeoLocation;
            set => SetProperty(ref _assetLocationGeoLocation, value);
        }

        /// <summary>
        /// AssetLookupFreeText has no blank-to-null rule either. CanSync ignores a whitespace-only
        /// value through IsNullOrWhiteSpace, but ToAsset copies that value unchanged into
        /// Asset.FreeText.
        /// </summary>
        public string AssetLookupFreeText
        {
            get => _assetLookupFreeText;
            set => SetProperty(ref _assetLookupFreeText, value);
        }

        public string AssetSerialNumber
        {
            get => _assetSerialNumber;
            set => SetProperty(ref _assetSerialNumber, value);
        }

        public string AssetTreePath
        {
            get => _assetTreePath;
            set => SetProperty(ref _assetTreePath, value);
        }

        /// <summary>
        /// An order may sync once it is known on the server, or once it names its asset by any one
        /// of a server asset id, a barcode or a free-text lookup. If none of the four is present,
        /// it stays local. Blank or whitespace-only text does not count.
        /// </summary>
        [Ignore]
        public bool CanSync => ServerId != null ||
                               ServerAssetId.HasValue ||
                               !string.IsNullOrWhiteSpace(AssetBarcode) ||
                               !string.IsNullOrWhiteSpace(AssetLookupFreeText);

        /// <summary>
        /// ClientSignature and ClientSignatureName are [Ignore], so SQLite-net does not store them
        /// and they are lost when the order is reloaded. Signature and SignatureName are stored
        /// columns.
        /// </summary>
        [Ignore]
        public byte[] ClientSignature
        {
            get => _clientSignature;
            set => SetProperty(ref _clientSignature, value);
        }

        [Ignore]
        public string ClientSignatureName
        {
            get => _clientSignatureName;
            set => SetProperty(ref _clientSignatureName, value);
        }

        /// <summary>
        /// Text that is not blank is stored without trimming. For example, " A1 " is kept with both
        /// of its spaces, while "  " becomes null.
        /// </summary>
        public string Code
        {
            get => _code;
            // Blank or whitespace-only input is stored as null, so emptiness checks and the
            // database see a single empty value instead of both "" and null.
            set => SetProperty(ref _code, string.IsNullOrWhiteSpace(value) ? null : value);
        }

        /// <summary>
        /// CompleteBy is the end bound of Progress. If it is earlier than WorkStartedOn, the middle
        /// branch can never run. For example, with a start of 12:00 and a CompleteBy of 10:00, a
        /// read at 09:00 gives 0 and a read at 11:00 gives 100.
        /// </summary>
        public DateTime? CompleteBy
        {
            get => _completeBy;
            // CompleteBy, CompletedOn, RequiredBy and WorkStartedOn go through
            // SetDateTimeProperty, unlike the other date properties here, which use SetProperty.
            set => SetDateTimeProperty(ref _completeBy, value);
        }

        /// <summary>
        /// CompletedOn freezes Progress only while MobileStatus is Completed. Under any other
        /// status it is ignored, and the current time is used instead.
        /// </summary>
        public DateTime? CompletedOn
        {
            get => _completedOn;
            set => SetDateTimeProperty(ref _completedOn, value);
        }

        /// <summary>
        /// Contact, Email, Phone and Requester are kept apart from the SiteContact and Site fields.
        /// No setter copies values between the two groups.
        /// </summary>
        public string Contact
        {
            get => _contact;
            set => SetProperty(ref _contact, value);
        }

        public string ContractorWorkPerformed
        {
            get => _contractorWorkPerformed;
            // Blank text is stored as null, the same rule that Code and Notes follow.
            set => SetProperty(ref _contractorWorkPerformed, string.IsNullOrWhiteSpace(value) ? null : value);
        }

        /// <summary>
        /// Each lookup is kept as a Code and Description pair. Setting a Code does not look up or
        /// change the matching Description, so the caller sets both.
        /// </summary>
        public string CostCentreCode
        {
            get => _costCentreCode;
            set => SetProperty(ref _costCentreCode, value);
        }

        public string CostCentreDescription
        {
            get => _costCentreDescription;
            set => SetProperty(ref _costCentreDescription, value);
        }

        /// <summary>
        /// Description is never null. A missing WorkRequired gives an empty string, which lets
        /// display code use it without a null check.
        /// </summary>
        [Ignore]
        public string Description => WorkRequired ?? string.Empty;


        /// <summary>
        /// DocumentsWaiverSummary is not stored.
        /// </summary>
        [Ignore]
        public string DocumentsWaiverSummary
        {
            get => _documentsWaiverSummary;
            set => SetProperty(ref _documentsWaiverSummary, value);
        }

        /// <summary>
        /// DurationInDays is independent of the estimated minutes below. Nothing here converts
        /// between days and minutes.
        /// </summary>
        public int? DurationInDays
        {
            get => _durationInDays;
            set => SetProperty(ref _durationInDays, value);
        }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        /// <summary>
        /// ErrorCount is a non-nullable int, so a freshly built order reads 0.
        /// </summary>
        public int ErrorCount
        {
            get => _errorCount;
            set => SetProperty(ref _errorCount, value);
        }

        /// <summary>
        /// EstimatedDowntimeInMinutes and EstimatedDurationInMinutes are both int?. A null means no
        /// estimate, which is not the same as an estimate of 0.
        /// </summary>
        public int? EstimatedDowntimeInMinutes
        {
            get => _estimatedDowntimeInMinutes;
            set => SetProperty(ref _estimatedDowntimeInMinutes, value);
        }

        public int? EstimatedDurationInMinutes
        {
            get => _estimatedDurationInMinutes;
            set => SetProperty(ref _estimatedDurationInMinutes, value);
        }

        /// <summary>
        /// EventCode and EventWorkOrdersEventCode are separate stored columns, each with its own
        /// description. Nothing here keeps them in step.
        /// </summary>
        public string EventCode
        {
            get => _eventCode;
            set => SetProperty(ref _eventCode, value);
        }

        public string EventDescription
        {
            get => _eventDescription;
            set => SetProperty(ref _eventDescription, value);
        }

        public string EventWorkOrdersEventCode
        {
            get => _eventWorkOrdersEventCode;
            set => SetProperty(ref _eventWorkOrdersEventCode, value);
        }

        public string EventWorkOrdersEventDescription
        {
            get => _eventWorkOrdersEventDescription;
            set => SetProperty(ref _eventWorkOrdersEventDescription, value);
        }

        /// <summary>
        /// FailedComponentCode and FailedComponentDescription are plain text values. They are not
        /// derived from FailedComponentId or FailedComponentServerId.
        /// </summary>
        public string FailedComponentCode
        {
            get => _failedComponentCode;
            set => SetProperty(ref _failedComponentCode, value);
        }

        public string FailedComponentDescription
        {
            get => _failedComponentDescription;
            set => SetProperty(ref _failedComponentDescription, value);
        }

        /// <summary>
        /// Setting FailedComponentId leaves FailedComponentServerId untouched, and setting the
        /// server id leaves the local id untouched. This class never updates one side of the pair
        /// from the other.
        /// </summary>
        public int? FailedComponentId
        {
            get => _failedComponentId;
            set => SetProperty(ref _failedComponentId, value);
        }

        public long? FailedComponentServerId
        {
            get => _failedComponentServerId;
            set => SetProperty(ref _failedComponentServerId, value);
        }

        public string FailureCode
        {
            get => _failureCode;
            set => SetProperty(ref _failureCode, value);
        }

        public string FailureDescription
        {
            get => _failureDescription;
            set => SetProperty(ref _failureDescription, value);
        }

        public int? FailureId
        {
            get => _failureId;
            set => SetProperty(ref _failureId, value);
        }

        public long? FailureServerId
        {
            get => _failureServerId;
            set => SetProperty(ref _failureServerId, value);
        }

        public string FailureTypeCode
        {
            get => _failureTypeCode;
            set => SetProperty(ref _failureTypeCode, value);
        }

        public string FailureTypeDescription
        {
            get => _failureTypeDescription;
            set => SetProperty(ref _failureTypeDescription, value);
        }

        public int? FailureTypeId
        {
            get => _failureTypeId;
            set => SetProperty(ref _failureTypeId, value);
        }

        public long? FailureTypeServerId
        {
            get => _failureTypeServerId;
            set => SetProperty(ref _failureTypeServerId, value);
        }

        public string GeneralLedgerCode
        {
            get => _generalLedgerCode;
            set => SetProperty(ref _generalLedgerCode, value);
        }

        public string GeneralLedgerDescription
        {
            get => _generalLedgerDescription;
            set => SetProperty(ref _generalLedgerDescription, value);
        }

        /// <summary>
        /// GeographicDataStartPosition and GeographicDataEndPosition are strings, not numbers.
        /// Nothing here compares them or derives GeographicDataLength from them.
        /// </summary>
        public string GeographicDataEndPosition
        {
            get => _geographicDataEndPosition;
            set => SetProperty(ref _geographicDataEndPosition, value);
        }

        /// <summary>
        /// GeographicDataLength carries no unit of its own. Its unit is held in the separate
        /// GeographicDataMeasurementUnitCode and Description pair.
        /// </summary>
        public double? GeographicDataLength
        {
            get => _geographicDataLength;
            set => SetProperty(ref _geographicDataLength, value);
        }

        public string GeographicDataMeasurementUnitCode
        {
            get => _geographicDataMeasurementUnitCode;
            set => SetProperty(ref _geographicDataMeasurementUnitCode, value);
        }

        public string GeographicDataMeasurementUnitDescription
        {
            get => _geographicDataMeasurementUnitDescription;
            set => SetProperty(ref _geographicDataMeasurementUnitDescription, value);
        }

        public string GeographicDataNotes
        {
            get => _geographicDataNotes;
            set => SetProperty(ref _geographicDataNotes, value);
        }

        public string GeographicDataReferenceAssetCode
        {
            get => _geographicDataReferenceAssetCode;
            set => SetProperty(ref _geographicDataReferenceAssetCode, value);
        }

        public string GeographicDataReferenceAssetDescription
        {
            get => _geographicDataReferenceAssetDescription;
            set => SetProperty(ref _geographicDataReferenceAssetDescription, value);
        }

        public string GeographicDataStartPosition
        {
            get => _geographicDataStartPosition;
            set => SetProperty(ref _geographicDataStartPosition, value);
        }

        /// <summary>
        /// GeoLocation is the order's own location string. It is kept apart from AssetGeoLocation,
        /// AssetLocationGeoLocation and SiteGeoLocation, and none of the four is derived from
        /// another.
        /// </summary>
        public string GeoLocation
        {
            get => _geoLocation;
            set => SetProperty(ref _geoLocation, value);
        }

        public int HasBeenPausedCount
        {
            get => _hasBeenPausedCount;
            set => SetProperty(ref _hasBeenPausedCount, value);
        }

        public int HasBeenResumedCount
        {
            get => _hasBeenResumedCount;
            set => SetProperty(ref _hasBeenResumedCount, value);
        }

        public bool HasChanges
        {
            get => _hasChanges;
            set => SetProperty(ref _hasChanges, value);
        }

        public string ImportanceCode
        {
            get => _importanceCode;
            set => SetProperty(ref _importanceCode, value);
        }

        public string ImportanceDescription
        {
            get => _importanceDescription;
            set => SetProperty(ref _importanceDescription, value);
        }

        /// <summary>
        /// ImportanceWeight is an int? while Priority is a double?. Neither property reads the
        /// other.
        /// </summary>
        public int? ImportanceWeight
        {
            get => _importanceWeight;
            set => SetProperty(ref _importanceWeight, value);
        }

        public string IntervalCode
        {
            get => _intervalCode;
            set => SetProperty(ref _intervalCode, value);
        }

        public bool? Investigated
        {
            get => _investigated;
            set => SetProperty(ref _investigated, value);
        }

        public string InvestigatedByUserCode
        {
            get => _investigatedByUserCode;
            set => SetProperty(ref _investigatedByUserCode, value);
        }

        public string InvestigatedByUserDescription
        {
            get => _investigatedByUserDescription;
            set =>  SetProperty(ref _investigatedByUserDescription, value);
        }

        public DateTime? InvestigatedOn
        {
            get => _investigatedOn;
            set =>  SetProperty(ref _investigatedOn, value);
        }

        /// <summary>
        /// IsActive is read by no member of this class. CanSync and the feedback checks ignore it.
        /// </summary>
        public bool? IsActive
        {
            get => _isActive;
            set =>  SetProperty(ref _isActive, value);
        }

        /// <summary>
        /// The constructor sets IsMine to true. Feedback is blocked on this ground only after a
        /// loaded row or a caller sets it to false.
        /// </summary>
        public bool IsMine
        {
            get => _isMine;
            set => SetProperty(ref _isMine, value);
        }

        public bool? IsPermitRequired
        {
            get => _isPermitRequired;
            set => SetProperty(ref _isPermitRequired, value);
        }

        public bool? IsScheduled
        {
            get => _isScheduled;
            set => SetProperty(ref _isScheduled, value);
        }

        /// <summary>
        /// IsSelected is UI selection state only. It is excluded from the table, so it resets to
        /// false whenever an order is loaded.
        /// </summary>
        [Ignore]
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        /// <summary>
        /// LatestStartedResumedDate is not read by Progress, which measures only from
        /// WorkStartedOn, so pauses do not shift the progress window.
        /// </summary>
        public DateTime? LatestStartedResumedDate
        {
            // No member of this class writes LatestStartedResumedDate. CanStartFeedback and
            // CanResumeFeedback only test status and change no state.
            get => _latestStartedResumedDate;
            set => SetProperty(ref _latestStartedResumedDate, value);
        }

        public string LocationCode
        {
            get => _locationCode;
            set => SetProperty(ref _locationCode, value);
        }

        public string LocationDescription
        {
            get => _locationDescription;
            set => SetProperty(ref _locationDescription, value);
        }

        /// <summary>
        /// MobileStatus drives every Can*Feedback check and also decides whether Progress uses
        /// CompletedOn. Changing it can alter both the actions offered and the Progress value.
        /// </summary>
        public MobileStatus MobileStatus
        {
            get => _mobileStatus;
            set => SetProperty(ref _mobileStatus, value);
        }

        /// <summary>
        /// MotionType is a raw int? stored beside a separate description string. This class does
        /// not map the number to the text.
        /// </summary>
        public int? MotionType
        {
            get => _motionType;
            set => SetProperty(ref _motionType, value);
        }

        public string MotionTypeDescription
        {
            get => _motionTypeDescription;
            set => SetProperty(ref _motionTypeDescription, value);
        }

        public string Notes
        {
            get => _notes;
            // Blank notes are stored as null, so a cleared notes box does not count as content.
            set => SetProperty(ref _notes, string.IsNullOrWhiteSpace(value) ? null : value);
        }

        /// <summary>
        /// NumberOfTimesScheduled is an int? that sits next to IsScheduled. Nothing here increments
        /// it when IsScheduled changes.
        /// </summary>
        public int? NumberOfTimesScheduled
        {
            get => _numberOfTimesScheduled;
            set => SetProperty(ref _numberOfTimesScheduled, value);
        }

        /// <summary>
        /// OriginatorContactCode is a code only. It is separate from Contact and Requester, and
        /// nothing here links them.
        /// </summary>
        public string OriginatorContactCode
        {
            get => _originatorContactCode;
            set => SetProperty(ref _originatorContactCode, value);
        }

        /// <summary>
        /// ParentWorkOrderCode refers to another order by code alone. No parent object is loaded or
        /// checked here.
        /// </summary>
        public string ParentWorkOrderCode
        {
            get => _parentWorkOrderCode;
            set => SetProperty(ref _parentWorkOrderCode, value);
        }

        public string ParentWorkOrderDescription
        {
            get => _parentWorkOrderDescription;
            set => SetProperty(ref _parentWorkOrderDescription, value);
        }

        /// <summary>
        /// PermitNumber is not tied to IsPermitRequired. An order can have IsPermitRequired true
        /// while PermitNumber is still null.
        /// </summary>
        public string PermitNumber
        {
            get => _permitNumber;
            set => SetProperty(ref _permitNumber, value);
        }

        public string Phone
        {
            get => _phone;
            set => SetProperty(ref _phone, value);
        }

        /// <summary>
        /// PlanningAndSchedulingStatus is an int? with no description partner, and it is stored as
        /// given.
        /// </summary>
        public int? PlanningAndSchedulingStatus
        {
            get => _planningAndSchedulingStatus;
            set => SetProperty(ref _planningAndSchedulingStatus, value);
        }

        public double? Priority
        {
            get => _priority;
            set => SetProperty(ref _priority, value);
        }
        /// <summary>
        /// Progress is computed on every read and never stored, because of [Ignore]. It stays 0
        /// unless both WorkStartedOn and CompleteBy are set. For example, with a start of 08:00, a
        /// CompleteBy of 12:00 and a current time of 09:00, it returns 1h / 4h * 100 = 25.
        /// </summary>
        [Ignore]
        public decimal Progress
        {
            get
            {
                // Progress also stays 0 when the current time is earlier than WorkStartedOn,
                // because neither branch below accepts that case. For example, a start of 10:00
                // read at 09:00 gives 0.
                var progress = new decimal(0);
                // Inside this block, the currentTicks expression parses as (Completed &&
                // CompletedOn != null) ? CompletedOn : now, because && binds tighter than the
                // conditional operator.
                if (WorkStartedOn != null && CompleteBy != null)
                {
                    // A completed order with a CompletedOn date is measured at that date, so its
                    // progress freezes. Any other order, including a completed one without
                    // CompletedOn, is measured against SystemTime.Now(), so the value changes
                    // between reads.
                    var currentTicks = MobileStatus == MobileStatus.Completed && 
                        CompletedOn != null ? CompletedOn.Value.Ticks : VelnoVel.Core.SystemTime.Now().Ticks;
                    // Any point past CompleteBy is capped at 100 rather than going above it. For
                    // example, finishing at 13:00 against a CompleteBy of 12:00 gives 100, not
                    // 125.
                    if (currentTicks > CompleteBy.Value.Ticks)
                    {
                        // This test comes first, so a zero-length window also lands here once its
                        // single instant has passed. For example, WorkStartedOn and CompleteBy
                        // both at 10:00, read at 10:01, give 100.
                        progress = 100;
                    }
                    else if (currentTicks >= WorkStartedOn.Value.Ticks && currentTicks <= CompleteBy.Value.Ticks)
                    {
                        // The division is done in decimal, so a partial result keeps its fraction.
                        // For example, 3 hours of an 8-hour window gives 37.5, not the integer 37
                        // or 0.
                        var completedElapsedTicks = (decimal)(CompleteBy.Value.Ticks - WorkStartedOn.Value.Ticks);
                        // A zero-tick window reaches this line only at its exact instant, and gets
                        // 100 instead of a division by zero. The long difference currentTicks
                        // minus WorkStartedOn is promoted to decimal by the division.
                        progress = completedElapsedTicks == 0 ? 100 : ((currentTicks - WorkStartedOn.Value.Ticks) / completedElapsedTicks) * 100;
                    }
                }

                // Every path returns a value from 0 to 100 inclusive. It is 0 by default, 100 when
                // capped or for a zero window, and a fraction in between otherwise.
                return progress;
            }
        }

        /// <summary>
        /// ProgressPercentage is a stored value and is separate from the computed Progress. Neither
        /// one updates the other.
        /// </summary>
        public double? ProgressPercentage
        {
            get => _progressPercentage;
            set => SetProperty(ref _progressPercentage, value);
        }

        public string ProposalNumber
        {
            get => _proposalNumber;
            set => SetProperty(ref _proposalNumber, value);
        }

        /// <summary>
        /// ReceivedOn is stored as given through SetProperty, and no computed member reads it.
        /// </summary>
        public DateTime? ReceivedOn
        {
            get => _receivedOn;
            set => SetProperty(ref _receivedOn, value);
        }

        public string RepairTypeCode
        {
            get => _repairTypeCode;
            set => SetProperty(ref _repairTypeCode, value);
        }

        public string RepairTypeDescription
        {
            get => _repairTypeDescription;
            set => SetProperty(ref _repairTypeDescription, value);
        }

        public int? RepairTypeId
        {
            get => _repairTypeId;
            set => SetProperty(ref _repairTypeId, value);
        }

        public long? RepairTypeServerId
        {
            get => _repairTypeServerId;
            set => SetProperty(ref _repairTypeServerId, value);
        }

        public string Requester
        {
            get => _requester;
            set => SetProperty(ref _requester, value);
        }

        /// <summary>
        /// RequiredBy is not the end bound of Progress, even though it uses SetDateTimeProperty
        /// like CompleteBy. Moving it leaves Progress unchanged.
        /// </summary>
        public DateTime? RequiredBy
        {
            get => _requiredBy;
            set => SetDateTimeProperty(ref _requiredBy, value);
        }

        public string RootCauseCode
        {
            get => _rootCauseCode;
            set => SetProperty(ref _rootCauseCode, value);
        }

        public string RootCauseDescription
        {
            get => _rootCauseDescription;
            set => SetProperty(ref _rootCauseDescription, value);
        }

        public int? RootCauseId
        {
            get => _rootCauseId;
            set => SetProperty(ref _rootCauseId, value);
        }

        public long? RootCauseServerId
        {
            get => _rootCauseServerId;
            set => SetProperty(ref _rootCauseServerId, value);
        }

        public string SectionCode
        {
            get => _sectionCode;
            set => SetProperty(ref _sectionCode, value);
        }
        public string SectionDescription
        {
            get => _sectionDescription;
            set => SetProperty(ref _sectionDescription, value);
        }

        /// <summary>
        /// A ServerAssetId of 0 still counts as present. CanSync uses HasValue and FetchedOnline
        /// uses != null, so only null is treated as missing.
        /// </summary>
        public long? ServerAssetId
        {
            get => _serverAssetId;
            set => SetProperty(ref _serverAssetId, value);
        }

        /// <summary>
        /// ServerSiteId, ServerStaffId and ServerWorkOrderStatusId each sit beside a code or local
        /// id for the same thing. This class does not check that the values match.
        /// </summary>
        public long? ServerSiteId
        {
            get => _serverSiteId;
            set => SetProperty(ref _serverSiteId, value);
        }

        public long? ServerStaffId
        {
            get => _serverStaffId;
            set => SetProperty(ref _serverStaffId, value);
        }

        public long? ServerWorkOrderStatusId
        {
            get => _serverWorkOrderStatusId;
            set => SetProperty(ref _serverWorkOrderStatusId, value);
        }

        public string ServiceLevelAgreementCode
        {
            get => _serviceLevelAgreementCode;
            set => SetProperty(ref _serviceLevelAgreementCode, value);
        }

        /// <summary>
        /// Signature is kept as given, and it is not copied to or from ClientSignature.
        /// </summary>
        public byte[] Signature
        {
            get => _signature;
            set => SetProperty(ref _signature, value);
        }

        public string SignatureName
        {
            get => _signatureName;
            set => SetProperty(ref _signatureName, value);
        }

        /// <summary>
        /// The three address lines are separate columns, and nothing here joins them into one
        /// address string.
        /// </summary>
        public string SiteAddressLine1
        {
            get => _siteAddressLine1;
            set => SetProperty(ref _siteAddressLine1, value);
        }

        public string SiteAddressLine2
        {
            get => _siteAddressLine2;
            set => SetProperty(ref _siteAddressLine2, value);
        }

        public string SiteAddressLine3
        {
            get => _siteAddressLine3;
            set => SetProperty(ref _siteAddressLine3, value);
        }

        public string SiteCode
        {
            get => _siteCode;
            set => SetProperty(ref _siteCode, value);
        }

        /// <summary>
        /// SiteContact1 and SiteContact2 each have their own email, mobile and phone. This class
        /// does no fallback from one contact to the other, or to SitePhone and SiteEmail.
        /// </summary>
        public string SiteContact1
        {
            get => _siteContact1;
            set => SetProperty(ref _siteContact1, value);
        }

        public string SiteContact1Email
        {
            get => _siteContact1Email;
            set => SetProperty(ref _siteContact1Email, value);
        }

        public string SiteContact1Mobile
        {
            get => _siteContact1Mobile;
            set => SetProperty(ref _siteContact1Mobile, value);
        }

        public string SiteContact1Phone
        {
            get => _siteContact1Phone;
            set => SetProperty(ref _siteContact1Phone, value);
        }

        public string SiteContact2
        {
            get => _siteContact2;
            set => SetProperty(ref _siteContact2, value);
        }
        public string SiteContact2Email
        {
            get => _siteContact2Email;
            set => SetProperty(ref _siteContact2Email, value);
        }
        public string SiteContact2Mobile
        {
            get => _siteContact2Mobile;
            set => SetProperty(ref _siteContact2Mobile, value);
        }
        public string SiteContact2Phone
        {
            get => _siteContact2Phone;
            set => SetProperty(ref _siteContact2Phone, value);
        }

        public string SiteDescription
        {
            get => _siteDescription;
            set => SetProperty(ref _siteDescription, value);
        }

        public string SiteEmail
        {
            get => _siteEmail;
            set => SetProperty(ref _siteEmail, value);
        }

        public string SiteGeoLocation
        {
            get => _siteGeoLocation;
            set => SetProperty(ref _siteGeoLocation, value);
        }

        public string SitePhone
        {
            get => _sitePhone;
            set => SetProperty(ref _sitePhone, value);
        }

        /// <summary>
        /// SparesCount is not stored, so it is 0 on load until it is set again.
        /// </summary>
        [Ignore]
        public int SparesCount
        {
            get => _sparesCount;
            set => SetProperty(ref _sparesCount, value);
        }

        /// <summary>
        /// StaffCode, StaffId and ServerStaffId all identify the staff member. StaffDescription
        /// uses none of them, only the two name fields.
        /// </summary>
        public string StaffCode
        {
            get => _staffCode;
            set => SetProperty(ref _staffCode, value);
        }

        /// <summary>
        /// The first and last names are joined with a single space, and a null part becomes empty.
        /// For example, a null first name with "Smith" gives " Smith", and two null names give " ".
        /// </summary>
        public string StaffDescription => (StaffFirstName + " " + StaffLastName);

        /// <summary>
        /// Changing StaffFirstName or StaffLastName changes StaffDescription on its next read. That
        /// property is computed and has no backing field.
        /// </summary>
        public string StaffFirstName
        {
            get => _staffFirstName;
            set => SetProperty(ref _staffFirstName, value);
        }

        public int? StaffId
        {
            get => _staffId;
            set => SetProperty(ref _staffId, value);
        }

        public string StaffLastName
        {
            get => _staffLastName;
            set => SetProperty(ref _staffLastName, value);
        }

        /// <summary>
        /// StartOnDate is not the start bound of Progress; only WorkStartedOn is. Setting a planned
        /// start date here does not move the percentage.
        /// </summary>
        public DateTime? StartOnDate
        {
            get => _startOnDate;
            set => SetProperty(ref _startOnDate, value);
        }

        /// <summary>
        /// There are eight task classification slots here and five work classification slots below.
        /// Each slot is stored in its own pair of columns rather than as a list, so adding a slot
        /// means adding both a field and a property.
        /// </summary>
        public string TaskClassification1ValueCode
        {
            get => _taskClassification1ValueCode;
            set => SetProperty(ref _taskClassification1ValueCode, value);
        }

        public string TaskClassification1ValueDescription
        {
            get => _taskClassification1ValueDescription;
            set => SetProperty(ref _taskClassification1ValueDescription, value);
        }

        public string TaskClassification2ValueCode
        {
            get => _taskClassification2ValueCode;
            set => SetProperty(ref _taskClassification2ValueCode, value);
        }

        public string TaskClassification2ValueDescription
        {
            get => _taskClassification2ValueDescription;
            set => SetProperty(ref _taskClassification2ValueDescription, value);
        }

        public string TaskClassification3ValueCode
        {
            get => _taskClassification3ValueCode;
            set => SetProperty(ref _taskClassification3ValueCode, value);
        }

        public string TaskClassification3ValueDescription
        {
            get => _taskClassification3ValueDescription;
            set => SetProperty(ref _taskClassification3ValueDescription, value);
        }

        public string TaskClassification4ValueCode
        {
            get => _taskClassification4ValueCode;
            set => SetProperty(ref _taskClassification4ValueCode, value);
        }

        public string TaskClassification4ValueDescription
        {
            get => _taskClassification4ValueDescription;
            set => SetProperty(ref _taskClassification4ValueDescription, value);
        }

        public string TaskClassification5ValueCode
        {
            get => _taskClassification5ValueCode;
            set => SetProperty(ref _taskClassification5ValueCode, value);
        }

        public string TaskClassification5ValueDescription
        {
            get => _taskClassification5ValueDescription;
            set => SetProperty(ref _taskClassification5ValueDescription, value);
        }

        public string TaskClassification6ValueCode
        {
            get => _taskClassification6ValueCode;
            set => SetProperty(ref _taskClassification6ValueCode, value);
        }

        public string TaskClassification6ValueDescription
        {
            get => _taskClassification6ValueDescription;
            set => SetProperty(ref _taskClassification6ValueDescription, value);
        }

        public string TaskClassification7ValueCode
        {
            get => _taskClassification7ValueCode;
            set => SetProperty(ref _taskClassification7ValueCode, value);
        }

        public string TaskClassification7ValueDescription
        {
            get => _taskClassification7ValueDescription;
            set => SetProperty(ref _taskClassification7ValueDescription, value);
        }

        public string TaskClassification8ValueCode
        {
            get => _taskClassification8ValueCode;
            set => SetProperty(ref _taskClassification8ValueCode, value);
        }

        public string TaskClassification8ValueDescription
        {
            get => _taskClassification8ValueDescription;
            set => SetProperty(ref _taskClassification8ValueDescription, value);
        }

        public string TradeCode
        {
            get => _tradeCode;
            set => SetProperty(ref _tradeCode, value);
        }

        public string TradeDescription
        {
            get => _tradeDescription;
            set => SetProperty(ref _tradeDescription, value);
        }

        /// <summary>
        /// TypeOfWorkCode, TypeOfWorkDescription, TypeOfWorkId and TypeOfWorkServerId are four
        /// separate values for one lookup, and each is set on its own.
        /// </summary>
        public string TypeOfWorkCode
        {
            get => _typeOfWorkCode;
            set => SetProperty(ref _typeOfWorkCode, value);
        }

        public string TypeOfWorkDescription
        {
            get => _typeOfWorkDescription;
            set => SetProperty(ref _typeOfWorkDescription, value);
        }

        public int? TypeOfWorkId
        {
            get => _typeOfWorkId;
            set => SetProperty(ref _typeOfWorkId, value);
        }

        public long? TypeOfWorkServerId
        {
            get => _typeOfWorkServerId;
            set => SetProperty(ref _typeOfWorkServerId, value);
        }

        /// <summary>
        /// UserProfileConnectionId is an int, so an order that was never given one reads 0. This
        /// class cannot tell 0 apart from an unset value.
        /// </summary>
        public int UserProfileConnectionId
        {
            get => _userProfileConnectionId;
            set => SetProperty(ref _userProfileConnectionId, value);
        }

        /// <summary>
        /// Version is a stored int that is only read and written through this property. This class
        /// never increments it.
        /// </summary>
        public int Version
        {
            get => _version;
            set => SetProperty(ref _version, value);
        }

        public string WorkClassification1ValueCode
        {
            get => _workClassification1ValueCode;
            set  =>  SetProperty(ref _workClassification1ValueCode, value);
        }

        public string WorkClassification1ValueDescription
        {
            get => _workClassification1ValueDescription;
            set  =>  SetProperty(ref _workClassification1ValueDescription, value);
        }

        public string WorkClassification2ValueCode
        {
            get => _workClassification2ValueCode;
            set  =>  SetProperty(ref _workClassification2ValueCode, value);
        }

        public string WorkClassification2ValueDescription
        {
            get => _workClassification2ValueDescription;
            set  =>  SetProperty(ref _workClassification2ValueDescription, value);
        }

        public string WorkClassification3ValueCode
        {
            get => _workClassification3ValueCode;
            set  =>  SetProperty(ref _workClassification3ValueCode, value);
        }

        public string WorkClassification3ValueDescription
        {
            get => _workClassification3ValueDescription;
            set  =>  SetProperty(ref _workClassification3ValueDescription, value);
        }

        public string WorkClassification4ValueCode
        {
            get => _workClassification4ValueCode;
            set  =>  SetProperty(ref _workClassification4ValueCode, value);
        }

        public string WorkClassification4ValueDescription
        {
            get => _workClassification4ValueDescription;
            set  =>  SetProperty(ref _workClassification4ValueDescription, value);
        }

        public string WorkClassification5ValueCode
        {
            get => _workClassification5ValueCode;
            set  =>  SetProperty(ref _workClassification5ValueCode, value);
        }

        public string WorkClassification5ValueDescription
        {
            get => _workClassification5ValueDescription;
            set  =>  SetProperty(ref _workClassification5ValueDescription, value);
        }

        /// <summary>
        /// WorkOrderDowntimesCount is not stored, so it is 0 on load until it is set again.
        /// </summary>
        [Ignore]
        public int WorkOrderDowntimesCount
        {
            get => _workOrderDowntimesCount;
            set => SetProperty(ref _workOrderDowntimesCount, value);
        }

        /// <summary>
        /// WorkOrderStatusBaseStatus and WorkOrderStatusCode are held alongside MobileStatus. No
        /// Can*Feedback check and no part of Progress reads them, and nothing maps one onto the
        /// other.
        /// </summary>
        public int? WorkOrderStatusBaseStatus
        {
            get => _workOrderStatusBaseStatus;
            set => SetProperty(ref _workOrderStatusBaseStatus, value);
        }

        public string WorkOrderStatusCode
        {
            get => _workOrderStatusCode;
            set => SetProperty(ref _workOrderStatusCode, value);
        }

        public string WorkOrderStatusDescription
        {
            get => _workOrderStatusDescription;
            set => SetProperty(ref _workOrderStatusDescription, value);
        }

        /// <summary>
        /// WorkRequired keeps blank text as given, unlike Notes. Description replaces only null, so
        /// a value of "  " reaches Description as "  ".
        /// </summary>
        public string WorkRequired
        {
            get => _workRequired;
            set => SetProperty(ref _workRequired, value);
        }

        public DateTime? WorkStartedOn
        {
            get => _workStartedOn;
            // WorkStartedOn is one of the two endpoints of Progress, so any change to it moves the
            // computed percentage.
            set => SetDateTimeProperty(ref _workStartedOn, value);
        }

        /// <summary>
        /// Every feedback action requires IsMine. An order that is not assigned to this user never
        /// offers any action, whatever its status.
        /// </summary>
        public bool CanCompleteFeedback()
        {
            // Completing is allowed from either Started or Paused, so a paused order can be
            // completed without being resumed first.
            return IsMine && (MobileStatus == MobileStatus.Started || MobileStatus == MobileStatus.Paused);
        }

        /// <summary>
        /// Editing accepts a range of statuses, while the start, pause and resume checks each
        /// accept exactly one.
        /// </summary>
        public bool CanEditFeedback()
        {
            // This compares the enum order, so every MobileStatus declared before Completed allows
            // editing, and Completed together with every later member blocks it. Reordering or
            // inserting MobileStatus members changes this result.
            return IsMine && MobileStatus < MobileStatus.Completed;
        }

        /// <summary>
        /// Pausing, resuming and starting each accept exactly one MobileStatus. Together with
        /// completing, they allow moves from NotStarted to Started, between Started and Paused, and
        /// from Started or Paused to completion.
        /// </summary>
        public bool CanPauseFeedback()
        {
            // A Started order is also completable, so pause and complete are both offered while
            // the order is Started.
            return IsMine && MobileStatus == MobileStatus.Started;
        }

        public bool CanResumeFeedback()
        {
            // Only a Paused order can be resumed. Like the others, this check reads state and
            // changes nothing, so a caller that acts on it must set MobileStatus itself.
            return IsMine && MobileStatus == MobileStatus.Paused;
        }

        /// <summary>
        /// Signing follows the same rule as editing, so a signature can only be captured while the
        /// order is editable on this device.
        /// </summary>
        public bool CanSignFeedback()
        {
            // CanEditFeedback already tests IsMine, so this returns the same value as
            // CanEditFeedback().
            return IsMine && CanEditFeedback();
        }

        public bool CanStartFeedback()
        {
            // NotStarted is the constructor's default, so a newly built order that still has
            // IsMine true can be started at once.
            return IsMine && MobileStatus == MobileStatus.NotStarted;
        }

        /// <summary>
        /// The Asset is built only from the asset fields copied onto this order. FetchedOnline is
        /// true exactly when a server asset id is present, so an asset identified only by barcode
        /// or free text counts as not fetched.
        /// </summary>
        public Asset ToAsset()
        {
            // Each call builds a new Asset, so later edits to that Asset do not reach this order,
            // and edits to this order do not reach an Asset already returned. Asset.ServerId takes
            // ServerAssetId, not the order's own ServerId.
            return new Asset
            {
                ServerId = ServerAssetId,
                Code = AssetCode,
                Description = AssetDescription,
                Barcode = AssetBarcode,
                FreeText = AssetLookupFreeText,
                FetchedOnline = ServerAssetId != null
            };
        }
    }
}
