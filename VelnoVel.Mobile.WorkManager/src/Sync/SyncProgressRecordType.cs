/*
 * Lists the record kinds that sync progress is counted by. ISyncResult's indexer and its Increment
 * and Update methods take one of these to choose which counter changes.
 */
namespace VelnoVel.Mobile.WorkManager.Sync
{
    /// <summary>
    /// Defines the possible record types
    /// </summary>
    public enum SyncProgressRecordType
    {
        WorkOrders,
        Spares,
        Tasks,
        Documents,
        StaffMembers,
        Labour,
        SystemOptions,
        Templates,
        FailureTypes,
        Failures,
        RepairTypes,
        RootCauses,
        WorkOrderPreconfiguredReasons,
        TypesOfWork,
        SystemOptionsApplicableWorkOrderStatuses,
        MobileProfile,
        WorkOrderDowntimes,
        TimeLossReasons
    }
}
