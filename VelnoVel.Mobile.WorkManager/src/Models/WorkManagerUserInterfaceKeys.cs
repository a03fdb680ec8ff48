/*
 * String keys for work order fields, tabs and options in the user interface. Each value is
 * WorkOrder_ followed by the constant's name after its WorkOrder prefix, for example WorkOrderSLA
 * is WorkOrder_SLA. The exception is WorkOrderListCardOption, whose value is its own name without
 * an underscore.
 */
namespace VelnoVel.Mobile.WorkManager.Models
{
    /// <summary>
    /// Because these are const, each value is copied into the calling assemblies at compile time,
    /// so a changed key needs those assemblies rebuilt; a lookup by ordinal comparison must match
    /// case and underscore exactly.
    /// </summary>
    public static class WorkManagerUserInterfaceKeys
    {
        public const string WorkOrderSite = "WorkOrder_Site";
        /// <summary>
        /// There are three separate geolocation keys: one for the work order itself, one for its
        /// asset and one for the asset's location.
        /// </summary>
        public const string WorkOrderGeoLocation = "WorkOrder_GeoLocation";
        public const string WorkOrderAssetGeoLocation = "WorkOrder_AssetGeoLocation";
        public const string WorkOrderAssetLocationGeoLocation = "WorkOrder_AssetLocationGeoLocation";
        public const string WorkOrderAsset = "WorkOrder_Asset";
        public const string WorkOrderWorkRequired = "WorkOrder_WorkRequired";
        public const string WorkOrderCompleteByDate = "WorkOrder_CompleteByDate";
        public const string WorkOrderImportance = "WorkOrder_Importance";
        public const string WorkOrderGeneralLedger = "WorkOrder_GeneralLedger";
        public const string WorkOrderSpares = "WorkOrder_Spares";
        public const string WorkOrderRequester = "WorkOrder_Requester";
        /// <summary>
        /// The site contacts are numbered 1 and 2 in the key; there is no contact 0.
        /// </summary>
        public const string WorkOrderSiteContact1 = "WorkOrder_SiteContact1";
        public const string WorkOrderSiteContact2 = "WorkOrder_SiteContact2";
        public const string WorkOrderStartOnDate = "WorkOrder_StartOnDate";
        public const string WorkOrderWorkOrderStatus = "WorkOrder_WorkOrderStatus";
        public const string WorkOrderOriginator = "WorkOrder_Originator";
        public const string WorkOrderReceivedOnDate = "WorkOrder_ReceivedOnDate";
        public const string WorkOrderRequiredByDate = "WorkOrder_RequiredByDate";
        public const string WorkOrderParentWorkOrder = "WorkOrder_ParentWorkOrder";
        /// <summary>
        /// Permits have two keys: whether a permit is required, here, and the permit number,
        /// further down at PermitNumber.
        /// </summary>
        public const string WorkOrderPermitRequired = "WorkOrder_PermitRequired";
        public const string WorkOrderEvent = "WorkOrder_Event";
        public const string WorkOrderInterval = "WorkOrder_Interval";
        public const string WorkOrderDurationInDays = "WorkOrder_DurationInDays";
        public const string WorkOrderEstimatedDuration = "WorkOrder_EstimatedDuration";
        public const string WorkOrderEstimatedDowntime = "WorkOrder_EstimatedDowntime";
        public const string WorkOrderMotionType = "WorkOrder_MotionType";
        public const string WorkOrderResponsibleSection = "WorkOrder_ResponsibleSection";
        public const string WorkOrderResponsibleTrade = "WorkOrder_ResponsibleTrade";
        public const string WorkOrderResponsibleStaff = "WorkOrder_ResponsibleStaff";
        public const string WorkOrderCostCentre = "WorkOrder_CostCentre";
        public const string WorkOrderProgressPercentage = "WorkOrder_ProgressPercentage";
        public const string WorkOrderPermitNumber = "WorkOrder_PermitNumber";
        public const string WorkOrderProposalNumber = "WorkOrder_ProposalNumber";
        /// <summary>
        /// Investigation and approval each use three keys: the flag itself, then who (the By
        /// suffix) and when (the On suffix).
        /// </summary>
        public const string WorkOrderInvestigated = "WorkOrder_Investigated";
        public const string WorkOrderInvestigatedBy = "WorkOrder_InvestigatedBy";
        public const string WorkOrderInvestigatedOn = "WorkOrder_InvestigatedOn";
        public const string WorkOrderApproved = "WorkOrder_Approved";
        public const string WorkOrderApprovedBy = "WorkOrder_ApprovedBy";
        public const string WorkOrderApprovedOn = "WorkOrder_ApprovedOn";
        /// <summary>
        /// Work classifications run from 1 to 5 and task classifications from 1 to 8. The number is
        /// part of the key, so adding a slot means adding a new constant.
        /// </summary>
        public const string WorkOrderWorkClassification1 = "WorkOrder_WorkClassification1";
        public const string WorkOrderWorkClassification2 = "WorkOrder_WorkClassification2";
        public const string WorkOrderWorkClassification3 = "WorkOrder_WorkClassification3";
        public const string WorkOrderWorkClassification4 = "WorkOrder_WorkClassification4";
        public const string WorkOrderWorkClassification5 = "WorkOrder_WorkClassification5";
        public const string WorkOrderTaskClassification1 = "WorkOrder_TaskClassification1";
        public const string WorkOrderTaskClassification2 = "WorkOrder_TaskClassification2";
        public const string WorkOrderTaskClassification3 = "WorkOrder_TaskClassification3";
        public const string WorkOrderTaskClassification4 = "WorkOrder_TaskClassification4";
        public const string WorkOrderTaskClassification5 = "WorkOrder_TaskClassification5";
        public const string WorkOrderTaskClassification6 = "WorkOrder_TaskClassification6";
        public const string WorkOrderTaskClassification7 = "WorkOrder_TaskClassification7";
        public const string WorkOrderTaskClassification8 = "WorkOrder_TaskClassification8";
        /// <summary>
        /// The planning and scheduling keys share the WorkOrder_PlanningAndScheduling prefix.
        /// </summary>
        public const string WorkOrderPlanningAndSchedulingPriority = "WorkOrder_PlanningAndSchedulingPriority";
        public const string WorkOrderPlanningAndSchedulingStatus = "WorkOrder_PlanningAndSchedulingStatus";
        public const string WorkOrderPlanningAndSchedulingTimesScheduled = "WorkOrder_PlanningAndSchedulingTimesScheduled";
        public const string WorkOrderPlanningAndSchedulingEvent = "WorkOrder_PlanningAndSchedulingEvent";
        public const string WorkOrderSLA = "WorkOrder_SLA";
        /// <summary>
        /// The keys from ReferenceAsset to GeographicNotes cover positional and geographic details
        /// of the work order.
        /// </summary>
        public const string WorkOrderReferenceAsset = "WorkOrder_ReferenceAsset";
        public const string WorkOrderMeasurementUnit = "WorkOrder_MeasurementUnit";
        public const string WorkOrderStartPosition = "WorkOrder_StartPosition";
        public const string WorkOrderEndPosition = "WorkOrder_EndPosition";
        public const string WorkOrderLength = "WorkOrder_Length";
        public const string WorkOrderGeographicNotes = "WorkOrder_GeographicNotes";
        public const string WorkOrderWorkOrderNotes = "WorkOrder_WorkOrderNotes";
        /// <summary>
        /// The tab keys end in Tab: Feedback, Tasks, Labour, Documents and Details.
        /// </summary>
        public const string WorkOrderFeedbackTab = "WorkOrder_FeedbackTab";
        public const string WorkOrderTasksTab = "WorkOrder_TasksTab";
        public const string WorkOrderLabourTab = "WorkOrder_LabourTab";
        public const string WorkOrderDocumentsTab = "WorkOrder_DocumentsTab";
        public const string WorkOrderDetailsTab = "WorkOrder_DetailsTab";
        /// <summary>
        /// IsScheduled is a key of its own, separate from the PlanningAndScheduling group.
        /// </summary>
        public const string WorkOrderIsScheduled = "WorkOrder_IsScheduled";
        /// <summary>
        /// The value has no WorkOrder_ prefix, so code that selects keys by that prefix would not
        /// pick it up.
        /// </summary>
        public const string WorkOrderListCardOption = "WorkOrderListCardOption";
    }
}
