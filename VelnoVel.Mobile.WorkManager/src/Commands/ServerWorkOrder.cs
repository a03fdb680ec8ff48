/*
 * Holds one work order as an HTTP entity and maps it into the local WorkOrder model through
 * AsWorkOrder. The caller supplies the user connection id, which is stamped on the new record, and
 * IsMine is always set to true. Key fields keep their values but move to Server-prefixed or
 * ServerId-suffixed names, so these keys stay apart from local ones. Id must hold a value before
 * mapping, because it is read through Id.Value.
 */
using System;
using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.Mobile.WorkManager.Models;
using System.Resources;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Nearly every property is nullable or a string, and a null here is copied unchanged to the
    /// WorkOrder; HasChanges and Version are plain value types and read as false and 0 on a fresh
    /// instance.
    /// </summary>
    public class ServerWorkOrder : IHttpEntity, IHttpWireContainer
	{
		/// <summary>
		/// The approval flag, approver code, approver description and approval time are copied
		/// under identical names, so the four values reach the local record together.
		/// </summary>
		public Boolean? Approved { get; set;}
		public String ApprovedByUserCode { get; set;}
		public String ApprovedByUserDescription { get; set;}
		public DateTime? ApprovedOn { get; set;}
		public String AssetBarcode { get; set;}
		public String AssetCode { get; set;}
		public String AssetDescription { get; set;}
		/// <summary>
		/// AssetId is stored on the WorkOrder as ServerAssetId; the asset barcode, code,
		/// description, serial number and tree path are copied under their own names.
		/// </summary>
		public Int64? AssetId { get; set;}
		public String AssetSerialNumber { get; set;}
		public String AssetTreePath { get; set;}
		/// <summary>
		/// Code is copied unchanged; the key travels separately through Id, which becomes ServerId.
		/// </summary>
		public String Code { get; set;}
		/// <summary>
		/// CompleteBy, CompletedOn, RequiredBy, ReceivedOn, StartOnDate and WorkStartedOn are
		/// nullable DateTime values passed through with no conversion, so their Kind stays exactly
		/// as set on this object.
		/// </summary>
		public DateTime? CompleteBy { get; set;}
		public DateTime? CompletedOn { get; set;}
		public String Contact { get; set;}
		public String ContractorWorkPerformed { get; set;}
        public String CostCentreCode { get; set; }
        public String CostCentreDescription { get; set; }
		/// <summary>
		/// DurationInDays and the two minute estimates are nullable whole numbers, and no unit
		/// conversion takes place during mapping; a value of 120 minutes stays 120.
		/// </summary>
		public Int32? DurationInDays { get; set;}
		public String Email { get; set;}
		public Int32? EstimatedDowntimeInMinutes { get; set;}
		public Int32? EstimatedDurationInMinutes { get; set;}
        /// <summary>
        /// EventCode and EventWorkOrdersEventCode, with their descriptions, land in separate
        /// WorkOrder fields of the same names and are never merged.
        /// </summary>
        public String EventCode { get; set; }
        public String EventDescription { get; set; }
        public String EventWorkOrdersEventCode { get; set; }
        public String EventWorkOrdersEventDescription { get; set; }
		public String FailedComponentCode { get; set;}
		public String FailedComponentDescription { get; set;}
		/// <summary>
		/// Failed component, failure, failure type, repair type and root cause each arrive as an
		/// Id, Code and Description triple; on the WorkOrder the Id moves to a field ending in
		/// ServerId, for example FailureTypeId becomes FailureTypeServerId, while code and
		/// description keep their names.
		/// </summary>
		public Int64? FailedComponentId { get; set;}
		public String FailureCode { get; set;}
		public String FailureDescription { get; set;}
		public Int64? FailureId { get; set;}
		public String FailureTypeCode { get; set;}
		public String FailureTypeDescription { get; set;}
		public Int64? FailureTypeId { get; set;}
		/// <summary>
		/// AsWorkOrder reads GeneralLedgerCode and GeneralLedgerDescription without the this
		/// qualifier; they still resolve to these two properties.
		/// </summary>
		public String GeneralLedgerCode { get; set;}
		public String GeneralLedgerDescription { get; set;}
		/// <summary>
		/// The GeographicData group is copied field by field under the same names; start and end
		/// positions are strings and only the length is numeric, so no position arithmetic happens
		/// during mapping.
		/// </summary>
		public String GeographicDataEndPosition { get; set;}
		public Double? GeographicDataLength { get; set;}
		public String GeographicDataMeasurementUnitCode { get; set;}
		public String GeographicDataMeasurementUnitDescription { get; set;}
		public String GeographicDataNotes { get; set;}
		public String GeographicDataReferenceAssetCode { get; set;}
		public String GeographicDataReferenceAssetDescription { get; set;}
		public String GeographicDataStartPosition { get; set;}
		/// <summary>
		/// HasChanges is a plain Boolean, so a fresh instance holds false, and that value is copied
		/// straight to the WorkOrder.
		/// </summary>
		public Boolean HasChanges { get; set;}
		/// <summary>
		/// AsWorkOrder reads Id.Value, so calling it while Id is null throws
		/// InvalidOperationException before any WorkOrder is returned; a set value becomes
		/// ServerId.
		/// </summary>
		public Int64? Id { get; set;}
		public String ImportanceCode { get; set;}
		public String ImportanceDescription { get; set;}
        public Int32? ImportanceWeight { get; set; }
        /// <summary>
        /// IntervalCode, ServiceLevelAgreementCode and the importance code, description and weight
        /// are copied as they are, with no lookup against other records.
        /// </summary>
        public String IntervalCode { get; set; }
        public Boolean? Investigated { get; set; }
        public String InvestigatedByUserCode { get; set; }
        public String InvestigatedByUserDescription { get; set; }
        public DateTime? InvestigatedOn { get; set; }
        /// <summary>
        /// IsActive, IsPermitRequired, IsScheduled, Investigated and Approved keep a third state,
        /// null, which reaches the WorkOrder unchanged rather than being turned into false.
        /// </summary>
        public Boolean? IsActive { get; set; }
        public Boolean? IsPermitRequired { get; set; }
        public Boolean? IsScheduled { get; set; }
		public String LocationCode { get; set;}
		public String LocationDescription { get; set;}
		/// <summary>
		/// MobileStatus is handed to the WorkOrder as the same value, with no translation between
		/// status sets.
		/// </summary>
		public MobileStatus MobileStatus { get; set;}
        /// <summary>
        /// MotionType, PlanningAndSchedulingStatus and NumberOfTimesScheduled are numbers copied
        /// without interpretation; MotionTypeDescription travels beside MotionType.
        /// </summary>
        public Int32? MotionType { get; set; }
        public String MotionTypeDescription { get; set; }
		public String Notes { get; set;}
        public Int32? NumberOfTimesScheduled { get; set; }
        /// <summary>
        /// Originator, parent work order, permit and proposal references are copied as plain
        /// strings under the same names.
        /// </summary>
        public String OriginatorContactCode { get; set; }
        public String ParentWorkOrderCode { get; set; }
        public String ParentWorkOrderDescription { get; set; }
        public String PermitNumber { get; set; }
        public String Phone { get; set; }
        public Int32? PlanningAndSchedulingStatus { get; set; }
        /// <summary>
        /// Priority and ProgressPercentage are nullable doubles copied as they are; no rounding or
        /// range check is applied during mapping.
        /// </summary>
        public Double? Priority { get; set; }
        public Double? ProgressPercentage { get; set; }
        public String ProposalNumber { get; set; }
        public DateTime? ReceivedOn { get; set; }
		public String RepairTypeCode { get; set;}
		public String RepairTypeDescription { get; set;}
		public Int64? RepairTypeId { get; set;}
		public String Requester { get; set;}
		public DateTime? RequiredBy { get; set;}
		public String RootCauseCode { get; set;}
		public String RootCauseDescription { get; set;}
		public Int64? RootCauseId { get; set;}
        /// <summary>
        /// Section, trade and cost centre each travel as a code and description pair under their
        /// own names.
        /// </summary>
        public String SectionCode { get; set; }
        public String SectionDescription { get; set; }
        public String ServiceLevelAgreementCode { get; set; }
        /// <summary>
        /// Site address lines, both site contacts with their email, mobile and phone, and the site
        /// email and phone copy across name for name; among the site fields, only SiteId is
        /// renamed, to ServerSiteId.
        /// </summary>
        public String SiteAddressLine1 { get; set;}
		public String SiteAddressLine2 { get; set;}
        public String SiteAddressLine3 { get; set; }
        public String SiteCode { get; set;}
		public String SiteContact1 { get; set;}
        public String SiteContact1Email { get; set; }
        public String SiteContact1Mobile { get; set; }
		public String SiteContact1Phone { get; set;}
		public String SiteContact2 { get; set;}
        public String SiteContact2Email { get; set; }
        public String SiteContact2Mobile { get; set; }
		public String SiteContact2Phone { get; set;}
		public String SiteDescription { get; set;}
        public String SiteEmail { get; set; }
		public Int64? SiteId { get; set;}
		public String SitePhone { get; set;}
		/// <summary>
		/// StaffId becomes ServerStaffId on the WorkOrder, with StaffCode, StaffFirstName and
		/// StaffLastName copied beside it under their own names.
		/// </summary>
		public String StaffCode { get; set;}
		public String StaffFirstName { get; set;}
		public Int64? StaffId { get; set;}
		public String StaffLastName { get; set;}
        public DateTime? StartOnDate { get; set; }
        /// <summary>
        /// All eight task classification code and description pairs, numbered 1 to 8, are copied
        /// one to one under their own names.
        /// </summary>
        public String TaskClassification1ValueCode { get; set; }
        public String TaskClassification1ValueDescription { get; set; }
        public String TaskClassification2ValueCode { get; set; }
        public String TaskClassification2ValueDescription { get; set; }
        public String TaskClassification3ValueCode { get; set; }
        public String TaskClassification3ValueDescription { get; set; }
        public String TaskClassification4ValueCode { get; set; }
        public String TaskClassification4ValueDescription { get; set; }
        public String TaskClassification5ValueCode { get; set; }
        public String TaskClassification5ValueDescription { get; set; }
        public String TaskClassification6ValueCode { get; set; }
        public String TaskClassification6ValueDescription { get; set; }
        public String TaskClassification7ValueCode { get; set; }
        public String TaskClassification7ValueDescription { get; set; }
        public String TaskClassification8ValueCode { get; set; }
        public String TaskClassification8ValueDescription { get; set; }
        public String TradeCode { get; set; }
        public String TradeDescription { get; set; }
		/// <summary>
		/// TypeOfWorkId becomes TypeOfWorkServerId, following the same rename as the failure and
		/// repair fields, while code and description keep their names.
		/// </summary>
		public String TypeOfWorkCode { get; set;}
		public String TypeOfWorkDescription { get; set;}
		public Int64? TypeOfWorkId { get; set;}
        public Int64? UserConnectionId { get; set;}
        /// <summary>
        /// Version is a plain Int32 copied unchanged; a fresh instance holds 0.
        /// </summary>
        public Int32 Version { get; set;}
        /// <summary>
        /// The five work classification pairs, numbered 1 to 5, map one to one and stay separate
        /// from the eight task classification pairs.
        /// </summary>
        public String WorkClassification1ValueCode { get; set; }
        public String WorkClassification1ValueDescription { get; set; }
        public String WorkClassification2ValueCode { get; set; }
        public String WorkClassification2ValueDescription { get; set; }
        public String WorkClassification3ValueCode { get; set; }
        public String WorkClassification3ValueDescription { get; set; }
        public String WorkClassification4ValueCode { get; set; }
        public String WorkClassification4ValueDescription { get; set; }
        public String WorkClassification5ValueCode { get; set; }
        public String WorkClassification5ValueDescription { get; set; }
        /// <summary>
        /// The four geolocation strings lose their WorkOrder prefix on the local record:
        /// WorkOrderGeoLocation becomes GeoLocation, WorkOrderAssetGeoLocation becomes
        /// AssetGeoLocation, WorkOrderSiteGeoLocation becomes SiteGeoLocation and
        /// WorkOrderAssetLocationGeoLocation becomes AssetLocationGeoLocation. They stay strings
        /// and are not parsed into coordinates.
        /// </summary>
        public String WorkOrderAssetGeoLocation { get; set; }
        public String WorkOrderAssetLocationGeoLocation { get; set;}
        public String WorkOrderGeoLocation { get; set;}
        public String WorkOrderSiteGeoLocation { get; set; }
        /// <summary>
        /// The status arrives as a base status number, a code, a description and an Id; the Id
        /// becomes ServerWorkOrderStatusId and the other three keep their names.
        /// </summary>
        public Int32? WorkOrderStatusBaseStatus { get; set; }
        public String WorkOrderStatusCode { get; set; }
        public String WorkOrderStatusDescription { get; set; }
        public Int64? WorkOrderStatusId { get; set; }
        /// <summary>
        /// WorkRequired, Notes and ContractorWorkPerformed are free text copied without trimming or
        /// length checks.
        /// </summary>
        public String WorkRequired { get; set; }
        public DateTime? WorkStartedOn { get; set; }

        /// <summary>
        /// Builds a new WorkOrder in one object initializer, stamping userConnectionId as
        /// UserProfileConnectionId and IsMine as true whatever this object holds; each call returns
        /// a new WorkOrder.
        /// </summary>
        public WorkOrder AsWorkOrder(Int32 userConnectionId)
        {
            // Because every value is assigned inside one initializer, the WorkOrder is returned
            // only once all fields are set; a null Id raises its exception during construction, so
            // no half-filled record escapes.
            return new WorkOrder()
            {
                UserProfileConnectionId = userConnectionId,
                ServerId = this.Id.Value,
                ServerStaffId = this.StaffId,
                AssetBarcode = this.AssetBarcode,
                AssetCode = this.AssetCode,
                AssetDescription = this.AssetDescription,
                ServerAssetId = this.AssetId,
                AssetSerialNumber = this.AssetSerialNumber,
                AssetTreePath = this.AssetTreePath,
                Code = this.Code,
                CompleteBy = this.CompleteBy,
                CompletedOn = this.CompletedOn,
                Contact = this.Contact,
                ContractorWorkPerformed = this.ContractorWorkPerformed,
                Email = this.Email,
                GeneralLedgerCode = GeneralLedgerCode,
                GeneralLedgerDescription = GeneralLedgerDescription,
                HasChanges = this.HasChanges,
                ImportanceCode = this.ImportanceCode,
                ImportanceDescription = this.ImportanceDescription,
                IsActive = this.IsActive,
                LocationCode = this.LocationCode,
                LocationDescription = this.LocationDescription,
                MobileStatus = this.MobileStatus,
                Phone = this.Phone,
                Requester = this.Requester,
                RequiredBy = this.RequiredBy,
                SiteAddressLine1 = this.SiteAddressLine1,
                SiteAddressLine2 = this.SiteAddressLine2,
                SiteAddressLine3 = this.SiteAddressLine3,
                SiteCode = this.SiteCode,
                SiteContact1 = this.SiteContact1,
                SiteContact1Email = this.SiteContact1Email,
                SiteContact1Mobile = this.SiteContact1Mobile,
                SiteContact1Phone = this.SiteContact1Phone,
                SiteContact2 = this.SiteContact2,
                SiteContact2Email = this.SiteContact2Email,
                SiteContact2Mobile = this.SiteContact2Mobile,
                SiteContact2Phone = this.SiteContact2Phone,
                SiteDescription = this.SiteDescription,
                SiteEmail = this.SiteEmail,
                ServerSiteId = this.SiteId,
                SitePhone = this.SitePhone,
                StaffCode = this.StaffCode,
                StaffFirstName = this.StaffFirstName,
                StaffLastName = this.StaffLastName,
                Version = this.Version,
                WorkOrderStatusBaseStatus = this.WorkOrderStatusBaseStatus,
                WorkOrderStatusCode = this.WorkOrderStatusCode,
                WorkOrderStatusDescription = this.WorkOrderStatusDescription,
                ServerWorkOrderStatusId = this.WorkOrderStatusId,
                WorkRequired = this.WorkRequired,
                WorkStartedOn = this.WorkStartedOn,
                FailureTypeServerId = this.FailureTypeId,
                FailureTypeCode = this.FailureTypeCode,
                FailureTypeDescription = this.FailureTypeDescription,
                FailureServerId = this.FailureId,
                FailureCode = this.FailureCode,
                FailureDescription = this.FailureDescription,
                RepairTypeServerId = this.RepairTypeId,
                RepairTypeCode = this.RepairTypeCode,
                RepairTypeDescription = this.RepairTypeDescription,
                RootCauseServerId = this.RootCauseId,
                RootCauseCode = this.RootCauseCode,
                RootCauseDescription = this.RootCauseDescription,
                FailedComponentServerId = this.FailedComponentId,
                FailedComponentCode = this.FailedComponentCode,
                FailedComponentDescription = this.FailedComponentDescription,
                GeoLocation = this.WorkOrderGeoLocation,
                AssetGeoLocation = this.WorkOrderAssetGeoLocation,
                Notes = this.Notes,
                TypeOfWorkServerId = this.TypeOfWorkId,
                TypeOfWorkCode = this.TypeOfWorkCode,
                TypeOfWorkDescription = this.TypeOfWorkDescription,
                SiteGeoLocation = this.WorkOrderSiteGeoLocation,
                ImportanceWeight = this.ImportanceWeight,
                IsMine = true,
                AssetLocationGeoLocation = this.WorkOrderAssetLocationGeoLocation,
                OriginatorContactCode = this.OriginatorContactCode,
                ReceivedOn = this.ReceivedOn,
                ParentWorkOrderCode = this.ParentWorkOrderCode,
                ParentWorkOrderDescription = this.ParentWorkOrderDescription,
                IsPermitRequired = this.IsPermitRequired,
                IsScheduled = this.IsScheduled,
                EventCode = this.EventCode,
                EventDescription = this.EventDescription,
                IntervalCode = this.IntervalCode,
                DurationInDays = this.DurationInDays,
                EstimatedDurationInMinutes = this.EstimatedDurationInMinutes,
                EstimatedDowntimeInMinutes = this.EstimatedDowntimeInMinutes,
                MotionType = this.MotionType,
                MotionTypeDescription = this.MotionTypeDescription,
                SectionCode = this.SectionCode,
                SectionDescription = this.SectionDescription,
                TradeCode = this.TradeCode,
                TradeDescription = this.TradeDescription,
                CostCentreCode = this.CostCentreCode,
                CostCentreDescription = this.CostCentreDescription,
                ProgressPercentage = this.ProgressPercentage,
                PermitNumber = this.PermitNumber,
                ProposalNumber = this.ProposalNumber,
                Investigated = this.Investigated,
                InvestigatedOn = this.InvestigatedOn,
                InvestigatedByUserCode = this.InvestigatedByUserCode,
                InvestigatedByUserDescription = this.InvestigatedByUserDescription,
                Approved = this.Approved,
                ApprovedOn = this.ApprovedOn,
                ApprovedByUserCode = this.ApprovedByUserCode,
                ApprovedByUserDescription = this.ApprovedByUserDescription,
                WorkClassification1ValueCode = this.WorkClassification1ValueCode,
                WorkClassification1ValueDescription = this.WorkClassification1ValueDescription,
                WorkClassification2ValueCode = this.WorkClassification2ValueCode,
                WorkClassification2ValueDescription = this.WorkClassification2ValueDescription,
                WorkClassification3ValueCode = this.WorkClassification3ValueCode,
                WorkClassification3ValueDescription = this.WorkClassification3ValueDescription,
                WorkClassification4ValueCode = this.WorkClassification4ValueCode,
                WorkClassification4ValueDescription = this.WorkClassification4ValueDescription,
                WorkClassification5ValueCode = this.WorkClassification5ValueCode,
                WorkClassification5ValueDescription = this.WorkClassification5ValueDescription,
                TaskClassification1ValueCode = this.TaskClassification1ValueCode,
                TaskClassification1ValueDescription = this.TaskClassification1ValueDescription,
                TaskClassification2ValueCode = this.TaskClassification2ValueCode,
                TaskClassification2ValueDescription = this.TaskClassification2ValueDescription,
                TaskClassification3ValueCode = this.TaskClassification3ValueCode,
                TaskClassification3ValueDescription = this.TaskClassification3ValueDescription,
                TaskClassification4ValueCode = this.TaskClassification4ValueCode,
                TaskClassification4ValueDescription = this.TaskClassification4ValueDescription,
                TaskClassification5ValueCode = this.TaskClassification5ValueCode,
                TaskClassification5ValueDescription = this.TaskClassification5ValueDescription,
                TaskClassification6ValueCode = this.TaskClassification6ValueCode,
                TaskClassification6ValueDescription = this.TaskClassification6ValueDescription,
                TaskClassification7ValueCode = this.TaskClassification7ValueCode,
                TaskClassification7ValueDescription = this.TaskClassification7ValueDescription,
                TaskClassification8ValueCode = this.TaskClassification8ValueCode,
                TaskClassification8ValueDescription = this.TaskClassification8ValueDescription,
                Priority = this.Priority,
                PlanningAndSchedulingStatus = this.PlanningAndSchedulingStatus,
                NumberOfTimesScheduled = this.NumberOfTimesScheduled,
                EventWorkOrdersEventCode = this.EventWorkOrdersEventCode,
                EventWorkOrdersEventDescription = this.EventWorkOrdersEventDescription,
                ServiceLevelAgreementCode = this.ServiceLevelAgreementCode,
                GeographicDataReferenceAssetCode = this.GeographicDataReferenceAssetCode,
                GeographicDataReferenceAssetDescription = this.GeographicDataReferenceAssetDescription,
                GeographicDataMeasurementUnitCode = this.GeographicDataMeasurementUnitCode,
                GeographicDataMeasurementUnitDescription = this.GeographicDataMeasurementUnitDescription,
                GeographicDataStartPosition = this.GeographicDataStartPosition,
                GeographicDataEndPosition = this.GeographicDataEndPosition,
                GeographicDataLength = this.GeographicDataLength,
                GeographicDataNotes = this.GeographicDataNotes,
                StartOnDate = this.StartOnDate,
            };
        }
    }
}
