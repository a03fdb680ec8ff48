/*
 * Builds the list of named fields that fills a PDF template from a work order. Each entry pairs a
 * key that starts with "WorkOrder_" with a lambda that reads one property of the given model. The
 * key types are string, DateTime?, int?, double?, bool? and byte[]. The lambdas capture the model
 * rather than copying its values, so each property is read whenever its lambda is invoked. A later
 * change to the work order therefore shows up in any field whose lambda has not yet been read.
 */
using System;
using System.Collections.Generic;

using VelnoVel.Mobile.Plugins.Pdf;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Templates
{
    /// <summary>
    /// Implements the template-mapping contract for the WorkOrder model, so code that works against
    /// ITemplateMappings&lt;WorkOrder&gt; can get this field list without knowing its concrete
    /// type. The class holds no fields or state, so one instance can serve any number of work
    /// orders; each call to Create depends only on the model passed in. A new printable work-order
    /// value needs one more entry in Create, with a unique key and a type argument that matches the
    /// property's type. Otherwise the lambda will not compile.
    /// </summary>
    public class WorkOrderTemplateMappings : ITemplateMappings<WorkOrder>
    {
        #region Methods

        /// <summary>
        /// Returns a new list on every call, so a caller can add, remove or reorder entries without
        /// touching any other caller's list. The method is virtual, so a subclass can call
        /// base.Create(model) and then append or replace entries for extra template keys. Create
        /// reads no property of the model itself; it only builds lambdas that refer to it. A null
        /// model therefore passes through this method without error here. The lambdas would
        /// dereference it only when they are invoked.
        /// </summary>
        public virtual List<ITemplateField> Create(WorkOrder model)
        {
            // Entries appear in the order written here, and each key is paired with exactly one
            // property getter. Most keys are the "WorkOrder_" prefix followed by the property
            // name. Some are not: Signature and SignatureName appear under ArtisanSignature keys,
            // and AssetLocationGeoLocation under "WorkOrder_AssetLocationLocation". Renaming a
            // property therefore does not rename its key, and changing a key string changes which
            // template placeholder receives the value. Nullable types keep "no value" apart from a
            // real zero, false or default date. The two signature entries carry raw byte arrays
            // rather than text.
            return new List<ITemplateField>
            {
                new TemplateField<string>(() => model.AssetBarcode, "WorkOrder_AssetBarcode"),
                new TemplateField<string>(() => model.AssetCode, "WorkOrder_AssetCode"),
                new TemplateField<string>(() => model.AssetDescription, "WorkOrder_AssetDescription"),
                new TemplateField<string>(() => model.AssetSerialNumber, "WorkOrder_AssetSerialNumber"),
                new TemplateField<string>(() => model.AssetLookupFreeText, "WorkOrder_AssetLookupFreeText"),
                new TemplateField<string>(() => model.AssetTreePath, "WorkOrder_AssetTreePath"),
                new TemplateField<string>(() => model.Code, "WorkOrder_Code"),
                new TemplateField<DateTime?>(() => model.CompleteBy, "WorkOrder_CompleteBy"),
                new TemplateField<DateTime?>(() => model.CompletedOn, "WorkOrder_CompletedOn"),
                new TemplateField<string>(() => model.Contact, "WorkOrder_Contact"),
                new TemplateField<string>(() => model.ContractorWorkPerformed, "WorkOrder_ContractorWorkPerformed"),
                new TemplateField<string>(() => model.Email, "WorkOrder_Email"),
                new TemplateField<string>(() => model.GeneralLedgerCode, "WorkOrder_GeneralLedgerCode"),
                new TemplateField<string>(() => model.GeneralLedgerDescription, "WorkOrder_GeneralLedgerDescription"),
                new TemplateField<string>(() => model.ImportanceCode, "WorkOrder_ImportanceCode"),
                new TemplateField<string>(() => model.ImportanceDescription, "WorkOrder_ImportanceDescription"),
                new TemplateField<int?>(() => model.ImportanceWeight, "WorkOrder_ImportanceWeight"),
                new TemplateField<string>(() => model.LocationCode, "WorkOrder_LocationCode"),
                new TemplateField<string>(() => model.LocationDescription, "WorkOrder_LocationDescription"),
                new TemplateField<string>(() => model.Phone, "WorkOrder_Phone"),
                new TemplateField<string>(() => model.Requester, "WorkOrder_Requester"),
                new TemplateField<byte[]>(() => model.Signature, "WorkOrder_ArtisanSignature"),
                new TemplateField<string>(() => model.SignatureName, "WorkOrder_ArtisanSignatureName"),
                new TemplateField<byte[]>(() => model.ClientSignature, "WorkOrder_ClientSignature"),
                new TemplateField<string>(() => model.ClientSignatureName, "WorkOrder_ClientSignatureName"),
                new TemplateField<string>(() => model.SiteAddressLine1, "WorkOrder_SiteAddressLine1"),
                new TemplateField<string>(() => model.SiteAddressLine2, "WorkOrder_SiteAddressLine2"),
                new TemplateField<string>(() => model.SiteAddressLine3, "WorkOrder_SiteAddressLine3"),
                new TemplateField<string>(() => model.SiteCode, "WorkOrder_SiteCode"),
                new TemplateField<string>(() => model.SiteContact1, "WorkOrder_SiteContact1"),
                new TemplateField<string>(() => model.SiteContact1Email, "WorkOrder_SiteContact1Email"),
                new TemplateField<string>(() => model.SiteContact1Mobile, "WorkOrder_SiteContact1Mobile"),
                new TemplateField<string>(() => model.SiteContact1Phone, "WorkOrder_SiteContact1Phone"),
                new TemplateField<string>(() => model.SiteContact2, "WorkOrder_SiteContact2"),
                new TemplateField<string>(() => model.SiteContact2Email, "WorkOrder_SiteContact2Email"),
                new TemplateField<string>(() => model.SiteContact2Mobile, "WorkOrder_SiteContact2Mobile"),
                new TemplateField<string>(() => model.SiteContact2Phone, "WorkOrder_SiteContact2Phone"),
                new TemplateField<string>(() => model.SiteDescription, "WorkOrder_SiteDescription"),
                new TemplateField<string>(() => model.SiteEmail, "WorkOrder_SiteEmail"),
                new TemplateField<string>(() => model.SitePhone, "WorkOrder_SitePhone"),
                new TemplateField<string>(() => model.StaffCode, "WorkOrder_StaffCode"),
                new TemplateField<string>(() => model.StaffDescription, "WorkOrder_StaffDescription"),
                new TemplateField<string>(() => model.WorkRequired, "WorkOrder_WorkRequired"),
                new TemplateField<DateTime?>(() => model.WorkStartedOn, "WorkOrder_WorkStartedOn"),
                new TemplateField<string>(() => model.FailureTypeCode, "WorkOrder_FailureTypeCode"),
                new TemplateField<string>(() => model.FailureTypeDescription, "WorkOrder_FailureTypeDescription"),
                new TemplateField<string>(() => model.FailureCode, "WorkOrder_FailureCode"),
                new TemplateField<string>(() => model.FailureDescription, "WorkOrder_FailureDescription"),
                new TemplateField<string>(() => model.RootCauseCode, "WorkOrder_RootCauseCode"),
                new TemplateField<string>(() => model.RootCauseDescription, "WorkOrder_RootCauseDescription"),
                new TemplateField<string>(() => model.RepairTypeCode, "WorkOrder_RepairTypeCode"),
                new TemplateField<string>(() => model.RepairTypeDescription, "WorkOrder_RepairTypeDescription"),
                new TemplateField<string>(() => model.FailedComponentCode, "WorkOrder_FailedComponentCode"),
                new TemplateField<string>(() => model.FailedComponentDescription, "WorkOrder_FailedComponentDescription"),
                new TemplateField<string>(() => model.GeoLocation, "WorkOrder_GeoLocation"),
                new TemplateField<string>(() => model.AssetGeoLocation, "WorkOrder_AssetGeoLocation"),
                new TemplateField<string>(() => model.Notes, "WorkOrder_Notes"),
                new TemplateField<string>(() => model.TypeOfWorkCode, "WorkOrder_TypeOfWorkCode"),
                new TemplateField<string>(() => model.TypeOfWorkDescription, "WorkOrder_TypeOfWorkDescription"),
                new TemplateField<string>(() => model.SiteGeoLocation, "WorkOrder_SiteGeoLocation"),
                new TemplateField<string>(() => model.AssetLocationGeoLocation, "WorkOrder_AssetLocationLocation"),
                new TemplateField<string>(() => model.OriginatorContactCode, "WorkOrder_OriginatorContactCode"),
                new TemplateField<DateTime?>(() => model.ReceivedOn, "WorkOrder_ReceivedOn"),
                new TemplateField<DateTime?>(() => model.StartOnDate, "WorkOrder_StartOnDate"),
                new TemplateField<string>(() => model.ParentWorkOrderCode, "WorkOrder_ParentWorkOrderCode"),
                new TemplateField<string>(() => model.ParentWorkOrderDescription, "WorkOrder_ParentWorkOrderDescription"),
                new TemplateField<bool?>(() => model.IsPermitRequired, "WorkOrder_IsPermitRequired"),
                new TemplateField<bool?>(() => model.IsScheduled, "WorkOrder_IsScheduled"),
                new TemplateField<string>(() => model.EventCode, "WorkOrder_EventCode"),
                new TemplateField<string>(() => model.EventDescription, "WorkOrder_EventDescription"),
                new TemplateField<string>(() => model.IntervalCode, "WorkOrder_IntervalCode"),
                new TemplateField<int?>(() => model.DurationInDays, "WorkOrder_DurationInDays"),
                new TemplateField<int?>(() => model.EstimatedDurationInMinutes, "WorkOrder_EstimatedDurationInMinutes"),
                new TemplateField<int?>(() => model.EstimatedDowntimeInMinutes, "WorkOrder_EstimatedDowntimeInMinutes"),
                new TemplateField<int?>(() => model.MotionType, "WorkOrder_MotionType"),
                new TemplateField<string>(() => model.MotionTypeDescription, "WorkOrder_MotionTypeDescription"),
                new TemplateField<string>(() => model.SectionCode, "WorkOrder_SectionCode"),
                new TemplateField<string>(() => model.SectionDescription, "WorkOrder_SectionDescription"),
                new TemplateField<string>(() => model.TradeCode, "WorkOrder_TradeCode"),
                new TemplateField<string>(() => model.TradeDescription, "WorkOrder_TradeDescription"),
                new TemplateField<string>(() => model.CostCentreCode, "WorkOrder_CostCentreCode"),
                new TemplateField<string>(() => model.CostCentreDescription, "WorkOrder_CostCentreDescription"),
                new TemplateField<double?>(() => model.ProgressPercentage, "WorkOrder_ProgressPercentage"),
                new TemplateField<string>(() => model.PermitNumber, "WorkOrder_PermitNumber"),
                new TemplateField<string>(() => model.ProposalNumber, "WorkOrder_ProposalNumber"),
                new TemplateField<bool?>(() => model.Investigated, "WorkOrder_Investigated"),
                new TemplateField<DateTime?>(() => model.InvestigatedOn, "WorkOrder_InvestigatedOn"),
                new TemplateField<string>(() => model.InvestigatedByUserCode, "WorkOrder_InvestigatedByUserCode"),
                new TemplateField<string>(() => model.InvestigatedByUserDescription, "WorkOrder_InvestigatedByUserDescription"),
                new TemplateField<bool?>(() => model.Approved, "WorkOrder_Approved"),
                new TemplateField<DateTime?>(() => model.ApprovedOn, "WorkOrder_ApprovedOn"),
                new TemplateField<string>(() => model.ApprovedByUserCode, "WorkOrder_ApprovedByUserCode"),
                new TemplateField<string>(() => model.ApprovedByUserDescription, "WorkOrder_ApprovedByUserDescription"),
                new TemplateField<string>(() => model.WorkClassification1ValueCode, "WorkOrder_WorkClassification1ValueCode"),
                new TemplateField<string>(() => model.WorkClassification1ValueDescription, "WorkOrder_WorkClassification1ValueDescription"),
                new TemplateField<string>(() => model.WorkClassification2ValueCode, "WorkOrder_WorkClassification2ValueCode"),
                new TemplateField<string>(() => model.WorkClassification2ValueDescription, "WorkOrder_WorkClassification2ValueDescription"),
                new TemplateField<string>(() => model.WorkClassification3ValueCode, "WorkOrder_WorkClassification3ValueCode"),
                new TemplateField<string>(() => model.WorkClassification3ValueDescription, "WorkOrder_WorkClassification3ValueDescription"),
                new TemplateField<string>(() => model.WorkClassification4ValueCode, "WorkOrder_WorkClassification4ValueCode"),
                new TemplateField<string>(() => model.WorkClassification4ValueDescription, "WorkOrder_WorkClassification4ValueDescription"),
                new TemplateField<string>(() => model.WorkClassification5ValueCode, "WorkOrder_WorkClassification5ValueCode"),
                new TemplateField<string>(() => model.WorkClassification5ValueDescription, "WorkOrder_WorkClassification5ValueDescription"),
                new TemplateField<string>(() => model.TaskClassification1ValueCode, "WorkOrder_TaskClassification1ValueCode"),
                new TemplateField<string>(() => model.TaskClassification1ValueDescription, "WorkOrder_TaskClassification1ValueDescription"),
                new TemplateField<string>(() => model.TaskClassification2ValueCode, "WorkOrder_TaskClassification2ValueCode"),
                new TemplateField<string>(() => model.TaskClassification2ValueDescription, "WorkOrder_TaskClassification2ValueDescription"),
                new TemplateField<string>(() => model.TaskClassification3ValueCode, "WorkOrder_TaskClassification3ValueCode"),
                new TemplateField<string>(() => model.TaskClassification3ValueDescription, "WorkOrder_TaskClassification3ValueDescription"),
                new TemplateField<string>(() => model.TaskClassification4ValueCode, "WorkOrder_TaskClassification4ValueCode"),
                new TemplateField<string>(() => model.TaskClassification4ValueDescription, "WorkOrder_TaskClassification4ValueDescription"),
                new TemplateField<string>(() => model.TaskClassification5ValueCode, "WorkOrder_TaskClassification5ValueCode"),
                new TemplateField<string>(() => model.TaskClassification5ValueDescription, "WorkOrder_TaskClassification5ValueDescription"),
                new TemplateField<string>(() => model.TaskClassification6ValueCode, "WorkOrder_TaskClassification6ValueCode"),
                new TemplateField<string>(() => model.TaskClassification6ValueDescription, "WorkOrder_TaskClassification6ValueDescription"),
                new TemplateField<string>(() => model.TaskClassification7ValueCode, "WorkOrder_TaskClassification7ValueCode"),
                new TemplateField<string>(() => model.TaskClassification7ValueDescription, "WorkOrder_TaskClassification7ValueDescription"),
                new TemplateField<string>(() => model.TaskClassification8ValueCode, "WorkOrder_TaskClassification8ValueCode"),
                new TemplateField<string>(() => model.TaskClassification8ValueDescription, "WorkOrder_TaskClassification8ValueDescription"),
                new TemplateField<double?>(() => model.Priority, "WorkOrder_Priority"),
                new TemplateField<int?>(() => model.PlanningAndSchedulingStatus, "WorkOrder_PlanningAndSchedulingStatus"),
                new TemplateField<int?>(() => model.NumberOfTimesScheduled, "WorkOrder_NumberOfTimesScheduled"),
                new TemplateField<string>(() => model.EventWorkOrdersEventCode, "WorkOrder_EventWorkOrdersEventCode"),
                new TemplateField<string>(() => model.EventWorkOrdersEventDescription, "WorkOrder_EventWorkOrdersEventDescription"),
                new TemplateField<string>(() => model.ServiceLevelAgreementCode, "WorkOrder_ServiceLevelAgreementCode"),
                new TemplateField<string>(() => model.GeographicDataReferenceAssetCode, "WorkOrder_GeographicDataReferenceAssetCode"),
                new TemplateField<string>(() => model.GeographicDataReferenceAssetDescription, "WorkOrder_GeographicDataReferenceAssetDescription"),
                new TemplateField<string>(() => model.GeographicDataMeasurementUnitCode, "WorkOrder_GeographicDataMeasurementUnitCode"),
                new TemplateField<string>(() => model.GeographicDataMeasurementUnitDescription, "WorkOrder_GeographicDataMeasurementUnitDescription"),
                new TemplateField<string>(() => model.GeographicDataStartPosition, "WorkOrder_GeographicDataStartPosition"),
                new TemplateField<string>(() => model.GeographicDataEndPosition, "WorkOrder_GeographicDataEndPosition"),
                new TemplateField<double?>(() => model.GeographicDataLength, "WorkOrder_GeographicDataLength"),
                new TemplateField<string>(() => model.GeographicDataNotes, "WorkOrder_GeographicDataNotes"),
                new TemplateField<string>(() => model.DocumentsWaiverSummary, "WorkOrder_DocumentsWaiverSummary")
            };
        }
        #endregion
    }
}
