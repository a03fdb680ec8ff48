/*
 * Holds string keys grouped by area: top-level GetByCode, GetById and List, then nested classes
 * for the connection menu, express feedback actions and lookups, file store operations, settings
 * and sync profiles. Only the string value exists at run time, not the field name, and several
 * names differ from their values. Every member is a const, so its value is copied into the
 * compiled code of any assembly that references it, and a change reaches that assembly only when
 * it is rebuilt.
 */
using System.Collections.Generic;

namespace VelnoVel.Mobile.WorkManager.WebApi
{
    public static class HypermediaConstants
    {
        /// <summary>
        /// These three keys sit outside every nested class and are not tied to any one area.
        /// </summary>
        public const string GetByCode = "GetByCode";
        public const string GetById = "GetById";
        public const string List = "List";

        public static class ConnectionMenu
        {
            public const string ACCF = "ACCF";
            /// <summary>
            /// The value "Settings" is the same text as the nested Settings class name below, whose
            /// own keys hold different values.
            /// </summary>
            public const string MenuSettings = "Settings";
            public const string WPC = "WPC";
            public const string Identity = "Identity";
            public const string IdentityAutoLoginToken = "IdentityAutoLoginToken";
        }

        public static class ExpressFeedback
        {
            public const string DeleteSpare = "DeleteSpare";
            /// <summary>
            /// FetchAssetComponent holds "AssetComponentId", and the Lookup keys below also hold
            /// id-style values rather than their field names; for example, LookupAssets is
            /// "AssetId".
            /// </summary>
            public const string FetchAssetComponent = "AssetComponentId";
            /// <summary>
            /// Labour keys use "LabourItem" in their values, so InsertLabourFeedback is
            /// "InsertLabourItemFeedback"; UpdateLabourFeedback follows the same pattern.
            /// </summary>
            public const string InsertLabourFeedback = "InsertLabourItemFeedback";
            public const string InsertSpareFeedback = "InsertSpareFeedback";
            public const string InsertWorkOrder = "InsertWorkOrder";
            public const string LookupAssetComponents = "ComponentId";
            public const string LookupAssets = "AssetId";
            public const string LookupCodedNonStockItems = "CodedNonStockItemId";
            public const string LookupComponentFailure = "FailureId";
            public const string LookupComponentFailureType = "FailureTypeId";
            public const string LookupComponentRepairType = "RepairTypeId";
            public const string LookupComponentRootCause = "RootCauseId";
            public const string LookupStockItems = "StockItemId";
            public const string LookupSuppliers = "SupplierId";
            public const string LookupUnitsOfMeasure = "UnitOfMeasureId";
            public const string LookupWarehouses = "WarehouseId";
            public const string LookupTimeLossReasons = "TimeLossReasonId";
            /// <summary>
            /// Menu holds "ExpressFeedback", the same text as this nested class name.
            /// </summary>
            public const string Menu = "ExpressFeedback";
            public const string SystemOptions = "SystemOptions";
            public const string UpdateFeedback = "UpdateFeedback";
            public const string UpdateLabourFeedback = "UpdateLabourItemFeedback";
            public const string UpdateSpareFeedback = "UpdateSpareFeedback";
            public const string UpdateTaskFeedback = "UpdateTaskFeedback";
            public const string WorkPause = "WorkPause";
            public const string WorkResume = "WorkResume";
            public const string WorkRead = "WorkRead";
            public const string WorkSignOff = "WorkSignOff";
            public const string WorkStart = "WorkStart";
            public const string WorkStop = "WorkStop";
            public const string WorkSubmit = "WorkSubmit";

            public const string MobileProfile = "MobileProfile";
            public const string UpdateDowntimeFeedback = "UpdateDowntimeFeedback";
            public const string InsertDowntimeFeedback = "InsertDowntimeFeedback";
            public const string DeleteDowntime = "DeleteDowntime";
            public const string WorkTaskStart = "WorkTaskStart";
        }

        public static class FileStore
        {
            /// <summary>
            /// Most FileStore names are short verbs whose values add "File", so Delete is
            /// "DeleteFile" and GetList is "GetFiles". GetContent, RestrictAccess and
            /// TempFileUpload keep their names as values.
            /// </summary>
            public const string Delete = "DeleteFile";
            public const string Get = "GetFile";
            public const string GetContent = "GetContent";
            public const string GetList = "GetFiles";
            public const string Insert = "InsertFile";
            public const string Rename = "RenameFile";
            public const string RestrictAccess = "RestrictAccess";
            public const string Update = "UpdateFile";

            public const string TempFileUpload = "TempFileUpload";
        }

        public static class Settings
        {
            public const string FileStoreSettings = "FileStoreSettings";
            public const string FileStoreSupportedFileTypes = "FileStoreSupportedFileTypes";
        }

        public static class Sync
        {
            /// <summary>
            /// Each sync key's value equals its field name.
            /// </summary>
            public const string CreateSyncProfile = "CreateSyncProfile";
            public const string DeleteSyncProfileBatch = "DeleteSyncProfileBatch";
            public const string GetSyncProfileChanges = "GetSyncProfileChanges";
        }
    }
}
