/*
 * Defines numeric keys that distinguish the list lookup item templates, with one key for each kind
 * of item and one for its header or info entry.
 */
namespace VelnoVel.Mobile.WorkManager.Lookups
{
    /// <summary>
    /// Explicit values: each item kind is odd and its group header is the next even number, e.g.
    /// Failure 3, FailureGroup 4.
    /// </summary>
    public enum ListLookupItemTemplateKey
    {
        FailureType = 1,
        FailureTypeGroup = 2,
        Failure = 3,
        FailureGroup = 4,
        RepairType = 5,
        RepairTypeGroup = 6,
        RootCause = 7,
        RootCauseGroup = 8,
        FailedComponent = 9,
        FailedComponentGroup = 10,
        Warehouse = 11,
        WarehouseGroup = 12,
        StockItem = 13,
        StockItemGroup = 14,
        Supplier = 15,
        SupplierGroup = 16,
        UnitOfMeasurement = 17,
        UnitOfMeasurementGroup = 18,
        CodedNonStockItem = 19,
        CodedNonStockItemGroup = 20,
        TypeOfWork = 21,
        TypeOfWorkGroup = 22,
        TimeLossReason = 23,
        TimeLossReasonGroup = 24,
        StaffMember = 25,
        StaffMemberGroup = 26,
        /// <summary>
        /// From 27 to 34, the even partner of each odd item is an Info entry rather than a Group.
        /// </summary>
        OperationCompletedItem = 27,
        OperationCompletedInfo = 28,
        OutcomeItem = 29,
        OutcomeInfo = 30,
        StatusReasonItem = 31,
        StatusReasonInfo = 32,
        DowntimeCodeItem = 33,
        DowntimeCodeInfo = 34,
        /// <summary>
        /// The last three items, 35, 37 and 39, keep odd values but have no even partner, and no
        /// member has 36, 38 or 40.
        /// </summary>
        PriorityItem = 35,
        SectionItem = 37,
        TradeItem = 39
    }
}
