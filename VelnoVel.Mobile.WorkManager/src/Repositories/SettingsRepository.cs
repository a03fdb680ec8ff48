/*
 * Stores per-profile mobile settings in a SQLite store: file-store limits, file types and system
 * options go into a Settings table as flat Path/Type/Value rows, and a list's grouping and sorting
 * column go into their own tables. Every row is keyed by a user profile connection id. Each public
 * async method passes a lambda and a description to RunRepositoryTaskAsync from the base class,
 * and private helpers run the SQL. Saves follow one order: take a transaction point, delete the
 * profile's existing rows for the path pattern or list type, insert the new rows, then release the
 * point. Reads rebuild objects from rows by exact path or path pattern, so saves and fetches must
 * agree on the path strings in MobileSettingPaths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    /// <summary>
    /// Repository over the Settings, ListGroupingColumns, ListSortingColumns and
    /// SystemOptionsApplicableWorkOrderStatuses tables; it declares no fields of its own and works
    /// only through the connection the base class supplies.
    /// </summary>
    public class SettingsRepository : RepositoryBase, ISettingsRepository
    {
        #region Nested Type: MobileSettingPaths

        /// <summary>
        /// Backslash-separated setting paths. Values ending in % are LIKE patterns that select
        /// every row under a prefix, and the rest are exact paths compared with =. In SQLite LIKE
        /// with no ESCAPE clause, the backslash is an ordinary character and % matches any run of
        /// characters, further backslashes included, so SystemOption\% also covers the
        /// SystemOption\TargetStatus\... rows.
        /// </summary>
        private static class MobileSettingPaths
        {
            /// <summary>
            /// Covers every file-store row, the per-file-type rows included, so a delete by this
            /// pattern clears the profile's whole file-store setting.
            /// </summary>
            public const string PathFileStoreSetting = @"FileStoreSetting\%";
            public static readonly string PathFileStoreSettingTotalSizeLimitMb = @"FileStoreSetting\TotalSizeLimitMb";
            /// <summary>
            /// Pattern for all per-file-type rows; each stored path has the form
            /// FileStoreSetting\FileType\{id}\{field}.
            /// </summary>
            public const string PathFileStoreSettingFileTypes = @"FileStoreSetting\FileType\%";
            public const string PathFileStoreSettingMaximumFileSizeKb = @"FileStoreSetting\MaximumFileSizeKb";
            public const string PathFileStoreSettingModifiedOn = @"FileStoreSetting\ModifiedOn";

            public const string PathSystemOption = @"SystemOption\%";
            public const string PathSystemOptionSignOffOption = @"SystemOption\SignOffOption";
            public const string PathSystemOptionAllowNoLabourFeedbackOnClosedWorkOrders = @"SystemOption\AllowNoLabourFeedbackOnClosedWorkOrders";
            public const string PathSystemOptionUseRequisitions = @"SystemOption\UseRequisitions";
            public const string PathSystemOptionUseMaterialManager = @"SystemOption\UseMaterialManager";
            public const string PathSystemOptionCheckStatusChangeWhenComplete = @"SystemOption\CheckStatusChangeWhenComplete";
            public const string PathSystemOptionTargetStatusSubmitActionWorkOrderStatusBaseStatus = @"SystemOption\TargetStatus\SubmitActionWorkOrderStatusBaseStatus";
            public const string PathSystemOptionTargetStatusSignOffActionWorkOrderStatusBaseStatus = @"SystemOption\TargetStatus\SignOffActionWorkOrderStatusBaseStatus";
            public const string PathSystemOptionAutomaticallyCreateLabourFromStartPauseStop = @"SystemOption\AutomaticallyCreateLabourFromStartPauseStop";
            public const string PathSystemOptionWorkTaskScanToStart = @"SystemOption\WorkTaskScanToStart";
            public const string PathSystemOptionWorkSignOffSignatureOption = @"SystemOption\WorkSignOffSignatureOption";
            public static readonly string PathSystemOptionWorkOrderAssignStaffMember = @"SystemOption\WorkOrderAssignStaffMember";
            public static readonly string PathSystemOptionDelayedSignOffAndPdfFilling = @"SystemOption\DelayedSignOffAndPdfFilling";

            /// <summary>
            /// Exact path for one file type's extension; id is the position-based index that
            /// SaveFileStoreSettings writes, so id "2" gives FileStoreSetting\FileType\2\Extension.
            /// </summary>
            public static string PathFileTypeExtension(string id)
            {
                return $@"FileStoreSetting\FileType\{id}\Extension";
            }

            public static string PathFileTypeGroupName(string id)
            {
                return $@"FileStoreSetting\FileType\{id}\GroupName";
            }

            public static string PathFileTypeMimeType(string id)
            {
                return $@"FileStoreSetting\FileType\{id}\MimeType";
            }

            /// <summary>
            /// Returns the third backslash-separated segment, which is the file type id:
            /// FileStoreSetting\FileType\2\MimeType splits into four parts, and index 2 is "2".
            /// Rows fetched by PathFileStoreSettingFileTypes all start with that three-segment
            /// prefix, so the split always yields at least three parts.
            /// </summary>
            public static string ExtractFileTypeId(string path)
            {
                return path.Split('\\')[2];
            }
        }

        #endregion

        #region Nested Type: SqlConstants

        /// <summary>
        /// Parameterised SQL with ? placeholders, bound in order by the Execute, Query and
        /// ExecuteScalar calls; in every statement the first parameter is the user profile
        /// connection id.
        /// </summary>
        private static class SqlConstants
        {
            public const string SqlDeleteListGroupingColumns = @"DELETE FROM ListGroupingColumns WHERE UserProfileConnectionId = ? AND (ListType = ?)";
            public const string SqlDeleteListSortingColumns = @"DELETE FROM ListSortingColumns WHERE UserProfileConnectionId = ? AND (ListType = ?)";
            /// <summary>
            /// Path LIKE lets one delete take a pattern such as SystemOption\% and remove a whole
            /// group of rows.
            /// </summary>
            public const string SqlDeleteSettings = @"DELETE FROM Settings WHERE UserProfileConnectionId = ? AND (Path LIKE ?)";
            public const string SqlFetchSettings = @"SELECT * FROM Settings WHERE UserProfileConnectionId = ? AND (Path LIKE ?)";
            /// <summary>
            /// Exact-path lookup of a single value, run once for each scalar setting.
            /// </summary>
            public const string SqlFetchSettingValue = @"SELECT Value FROM Settings WHERE (UserProfileConnectionId = ?) AND (Path = ?)";
            public const string SqlInsertSettings = @"INSERT INTO Settings (UserProfileConnectionId, Path, Type, Value) VALUES (?,?,?,?)";
            public const string SqlInsertListSortingColumn = @"INSERT INTO ListSortingColumns (UserProfileConnectionId, ListType, SeqNr, ColumnName, IsAscending) VALUES (?,?,?,?,?)";
            public const string SqlInsertListGroupingColumn = @"INSERT INTO ListGroupingColumns (UserProfileConnectionId, ListType, SeqNr, ColumnName) VALUES (?,?,?,?)";
            /// <summary>
            /// Serves only as an existence test for a path pattern, in HasSettingsForPath.
            /// </summary>
            public const string SqlHasAnySetting = @"SELECT COUNT(*) FROM Settings WHERE UserProfileConnectionId = ? AND (Path LIKE ?)";
            /// <summary>
            /// LIMIT 1 returns at most one grouping row per profile and list type.
            /// </summary>
            public const string SqlSelectListGroupingColumns = @"
                SELECT 
                    * 
                FROM 
                    ListGroupingColumns
                WHERE 
                    (UserProfileConnectionId = ?) AND (ListType = ?) LIMIT 1";
            public const string SqlSelectListSortingColumns = @"
                SELECT 
                    * 
                FROM 
                    ListSortingColumns
                WHERE 
                    (UserProfileConnectionId = ?) AND (ListType = ?) LIMIT 1";
            /// <summary>
            /// Reads just the IsAscending flag that SaveListSortingColumn writes.
            /// </summary>
            public const string SqlSelectListSortOrder = @"
                SELECT 
                    IsAscending 
                FROM 
                    ListSortingColumns
                WHERE 
                    (UserProfileConnectionId = ?) AND (ListType = ?) LIMIT 1";
            public const string SqlSelectWorkOrderStatuses = @"
                SELECT 
                    * 
                FROM 
                    SystemOptionsApplicableWorkOrderStatuses
                WHERE 
                    (UserProfileConnectionId = ?)";
        }

        #endregion

        /// <summary>
        /// Passes the store to RepositoryBase; nothing else is set up here.
        /// </summary>
        public SettingsRepository(IDbStore dbStore) : base(dbStore)
        {

        }

        /// <summary>
        /// Removes every SystemOption row for the profile by passing DeleteSystemOptions to
        /// RunRepositoryTaskAsync.
        /// </summary>
        public async Task<Notification> DeleteSystemOptionAsync(int userProfileConnectionId)
        {
            var taskDescription = "Settings Repository: Deleting SystemOptions";
            return await RunRepositoryTaskAsync(connection => DeleteSystemOptions(connection, userProfileConnectionId), taskDescription);
        }

        /// <summary>
        /// Yields null when the profile has no file-store rows at all (see FetchFileStoreSettings);
        /// the lambda ignores its notification argument.
        /// </summary>
        public async Task<FileStoreSettings> FetchFileStoreSettingsAsync(int userProfileConnectionId, Notification results)
        {
            var taskDescription = "Settings Repository: Fetching FileStoreSettings";
            return await RunRepositoryTaskAsync((connection, notification) => FetchFileStoreSettings(connection, userProfileConnectionId), results, taskDescription);
        }
        
        public async Task<ListGroupingColumn> FetchListGroupingColumnAsync(int userProfileConnectionId, ListType listType, Notification results)
        {
            string taskDescription = "Settings Repository: Fetching List Grouping Columns";
            return await RunRepositoryTaskAsync((connection, notification) =>
            {
                ListGroupingColumn result = null;
                // The query has LIMIT 1, so columns holds zero or one row; with none the result
                // stays null, the state SaveListGroupingColumn leaves when it is given null.
                var columns = connection.Query<ListGroupingColumn>(SqlConstants.SqlSelectListGroupingColumns, userProfileConnectionId, listType);
                if (columns.Any())
                {
                    result = columns[0];
                }
                return result;
            },
            results, taskDescription);
        }

        public async Task<ListSortingColumn> FetchListSortingColumnAsync(int userProfileConnectionId, ListType listType, Notification results)
        {
            string taskDescription = "Settings Repository: Fetching List Sorting Columns";
            return await RunRepositoryTaskAsync((connection, notification) =>
            {
                ListSortingColumn result = null;
                // Same shape as the grouping fetch: zero or one row, and null when
                // SaveListSortingColumn was last given null.
                var columns = connection.Query<ListSortingColumn>(SqlConstants.SqlSelectListSortingColumns, userProfileConnectionId, listType);
                if (columns.Any())
                {
                    result = columns[0];
                }
                return result;
            },
            results, taskDescription);
        }

        public async Task<ListSortOrder> FetchListSortOrderAsync(int userProfileConnectionId, ListType listType, Notification results)
        {
            string taskDescription = "Settings Repository: Fetching List Sort Order";
            return await RunRepositoryTaskAsync((connection, notification) =>
            {
                // A true IsAscending maps to Ascending and false maps to Descending; the flag
                // comes from the row that SaveListSortingColumn writes with sortAscending.
                return connection.ExecuteScalar<bool>(SqlConstants.SqlSelectListSortOrder, userProfileConnectionId, listType) ?
                    ListSortOrder.Ascending :
                    ListSortOrder.Descending;
            },
            results, taskDescription);
        }

        public async Task<List<SystemOptionsApplicableWorkOrderStatus>> FetchSystemOptionsApplicableWorkOrderStatusesAsync(int userProfileConnectionId, Notification results)
        {
            string taskDescription = "Settings Repository: Fetching SystemOptionsApplicableWorkOrderStatuses";
            return await RunRepositoryTaskAsync((connection, notification) =>
            {
                // Returns every status row for the profile, with no filter beyond the profile id
                // and no ordering.
                return connection.Query<SystemOptionsApplicableWorkOrderStatus>(SqlConstants.SqlSelectWorkOrderStatuses, userProfileConnectionId);
            },
            results, taskDescription);
        }

        // ReSharper disable PossibleInvalidOperationException
        public async Task<SystemOptions> FetchSystemOptionsAsync(int userProfileConnectionId, Notification results)
        {
            var taskDescription = "Settings Repository: Fetching SystemOptions";
            return await RunRepositoryTaskAsync((connection, notification) =>
            {
                // Each option is a separate exact-path scalar read against the Settings table, so
                // the object is built from twelve single-value queries; these paths must match the
                // ones SaveSystemOptions writes.
                var systemOptions = new SystemOptions
                {
                    SignOff = connection.ExecuteScalar<SignOff>(SqlConstants.SqlFetchSettingValue,
                        userProfileConnectionId, MobileSettingPaths.PathSystemOptionSignOffOption),
                    UseMaterialManager = connection.ExecuteScalar<bool>(SqlConstants.SqlFetchSettingValue,
                        userProfileConnectionId, MobileSettingPaths.PathSystemOptionUseMaterialManager),
                    UseRequisitions = connection.ExecuteScalar<bool>(SqlConstants.SqlFetchSettingValue,
                        userProfileConnectionId, MobileSettingPaths.PathSystemOptionUseRequisitions),
                    CheckStatusChangeWhenComplete = connection.ExecuteScalar<bool>(SqlConstants.SqlFetchSettingValue,
                        userProfileConnectionId, MobileSettingPaths.PathSystemOptionCheckStatusChangeWhenComplete),
                    AllowNoLabourFeedbackOnClosedWorkOrders = connection.ExecuteScalar<bool>(SqlConstants.SqlFetchSettingValue,
                        userProfileConnectionId, MobileSettingPaths.PathSystemOptionAllowNoLabourFeedbackOnClosedWorkOrders),
                    SubmitActionWorkOrderStatusBaseStatus = connection.ExecuteScalar<int>(SqlConstants.SqlFetchSettingValue,
                        userProfileConnectionId, MobileSettingPaths.PathSystemOptionTargetStatusSubmitActionWorkOrderStatusBaseStatus),
                    SignOffActionWorkOrderStatusBaseStatus = connection.ExecuteScalar<int>(SqlConstants.SqlFetchSettingValue,
                        userProfileConnectionId, MobileSettingPaths.PathSystemOptionTargetStatusSignOffActionWorkOrderStatusBaseStatus),
                    AutomaticallyCreateLabourFromStartPauseStop = connection.ExecuteScalar<bool>(SqlConstants.SqlFetchSettingValue,
                        userProfileConnectionId, MobileSettingPaths.PathSystemOptionAutomaticallyCreateLabourFromStartPauseStop),
                    WorkTaskScanToStart = connection.ExecuteScalar<bool>(SqlConstants.SqlFetchSettingValue,
                        userProfileConnectionId, MobileSettingPaths.PathSystemOptionWorkTaskScanToStart),
                    WorkSignOffSignatureOption = connection.ExecuteScalar<WorkSignOffSignatureOption>(SqlConstants.SqlFetchSettingValue,
                        userProfileConnectionId, MobileSettingPaths.PathSystemOptionWorkSignOffSignatureOption),
                    WorkOrderAssignStaffMember = connection.ExecuteScalar<bool>(SqlConstants.SqlFetchSettingValue,
                        userProfileConnectionId, MobileSettingPaths.PathSystemOptionWorkOrderAssignStaffMember),
                    DelayedSignOffAndPdfFilling = connection.ExecuteScalar<bool>(SqlConstants.SqlFetchSettingValue,
                        userProfileConnectionId, MobileSettingPaths.PathSystemOptionDelayedSignOffAndPdfFilling)
                };
                
                return systemOptions;
            },
            results, taskDescription);
        }
        // ReSharper enable PossibleInvalidOperationException

        public async Task<Notification> SaveFileStoreSettingsAsync(int userProfileConnectionId, FileStoreSettings settings)
        {
            var taskDescription = "Settings Repository: Saving File Store Settings";
            return await RunRepositoryTaskAsync(connection => SaveFileStoreSettings(connection, userProfileConnectionId, settings), taskDescription);
        }

        public async Task<Notification> SaveListGroupingColumnAsync(int userProfileConnectionId, ListGroupingColumn listGroupingColumn, ListType listType)
        {
            string taskDescription = "Settings Repository: Saving List Grouping Column";
            // Replaces the profile's grouping column for listType; passing null clears it.
            return await RunRepositoryTaskAsync(connection => SaveListGroupingColumn(connection, userProfileConnectionId, listGroupingColumn, listType),
                taskDescription);
        }

        public async Task<Notification> SaveListSortingColumnAsync(int userProfileConnectionId, ListSortingColumn listSortingColumn, ListType listType, bool sortAscending)
        {
            string taskDescription = "Settings Repository: Saving List Sorting Column";
            // sortAscending is stored with the column, in its IsAscending field.
            return await RunRepositoryTaskAsync(connection => SaveListSortingColumn(connection, userProfileConnectionId, listSortingColumn, listType, sortAscending),
                taskDescription);
        }

        public async Task<Notification> SaveSystemOptionsAsync(int userProfileConnectionId, SystemOptions systemOptions)
        {
            var taskDescription = "Settings Repository: Saving SystemOptions";
            return await RunRepositoryTaskAsync(connection => SaveSystemOptions(connection, userProfileConnectionId, systemOptions), taskDescription);
        }

        private Notification DeleteSystemOptions(IDbConnection connection, int userProfileConnectionId)
        {
            try
            {
                // The delete runs between taking the transaction point and releasing it.
                var transactionPoint = connection.SaveTransactionPoint();

                var path = MobileSettingPaths.PathSystemOption;
                connection.Execute(SqlConstants.SqlDeleteSettings, userProfileConnectionId, path);

                connection.Release(transactionPoint);
            }
            catch (SQLite.SQLiteException sqlEx)
            {
                // SQLite failures are logged and rethrown as DbStoreException carrying the
                // original exception, so callers see the store's exception type instead of
                // SQLite's.
                Core.Mxp.Logger.Error(sqlEx, "SettingsRepository: Delete SystemOptions - FAILED");
                throw new DbStoreException(sqlEx);
            }
            // Reached only when the delete raised no exception.
            return Notification.Success();
        }

        private FileStoreSettings FetchFileStoreSettings(IDbConnection connection, int userProfileConnectionId)
        {
            // No row matching the file-store pattern (the same text as PathFileStoreSetting) means
            // nothing has been saved for this profile, so null is returned instead of an object
            // full of zero values.
            if (!HasSettingsForPath(connection, userProfileConnectionId, "FileStoreSetting\\%")) return null;

            // ReSharper disable once PossibleInvalidOperationException
            var settings = new FileStoreSettings
            {
                MaximumFileSizeKb = connection.ExecuteScalar<long>(SqlConstants.SqlFetchSettingValue, userProfileConnectionId,
                    MobileSettingPaths.PathFileStoreSettingMaximumFileSizeKb),
                TotalSizeLimitMb = connection.ExecuteScalar<long>(SqlConstants.SqlFetchSettingValue, userProfileConnectionId,
                    MobileSettingPaths.PathFileStoreSettingTotalSizeLimitMb),
                ModifiedOn = connection.ExecuteScalar<DateTime>(SqlConstants.SqlFetchSettingValue, userProfileConnectionId,
                    MobileSettingPaths.PathFileStoreSettingModifiedOn)
            };

            // Fetches every per-file-type row; each file type is spread over three rows
            // (Extension, MimeType, GroupName) that share one id segment.
            var settingsBasedFileTypes = connection.Query<MobileSetting>(SqlConstants.SqlFetchSettings, userProfileConnectionId,
                MobileSettingPaths.PathFileStoreSettingFileTypes);

            // Grouping by the id segment puts one file type's rows together: ...\0\Extension,
            // ...\0\MimeType and ...\0\GroupName form group "0". Each field is then picked by its
            // exact path within the group, and the .Value reads rely on SaveFileStoreSettings
            // having written all three rows for every id.
            foreach(var settingsBasedFileType in settingsBasedFileTypes.GroupBy(x => MobileSettingPaths.ExtractFileTypeId(x.Path)).ToList())
            {
                var fileType = new FileType
                {
                    Extension = settingsBasedFileType.FirstOrDefault(x => x.Path == MobileSettingPaths.PathFileTypeExtension(settingsBasedFileType.Key)).Value,
                    MimeType = settingsBasedFileType.FirstOrDefault(x => x.Path == MobileSettingPaths.PathFileTypeMimeType(settingsBasedFileType.Key)).Value,
                    GroupName = settingsBasedFileType.FirstOrDefault(x => x.Path == MobileSettingPaths.PathFileTypeGroupName(settingsBasedFileType.Key)).Value
                };
                settings.FileTypes.Add(fileType);
            }
            
            return settings;
        }

        /// <summary>
        /// True when at least one row for the profile matches the LIKE pattern settingsPath.
        /// </summary>
        private bool HasSettingsForPath(IDbConnection connection, int userProfileConnectionId, string settingsPath)
        {
            int count = connection.ExecuteScalar<int>(SqlConstants.SqlHasAnySetting, userProfileConnectionId, settingsPath);
            return (count > 0);
        }

        private void SaveFileStoreSettings(IDbConnection connection, int userProfileConnectionId, FileStoreSettings settings)
        {
            // Each inserted row gets GetType().Name of its value in the Type column next to the
            // value itself, for example Int64 for a long.
            var transactionPoint = connection.SaveTransactionPoint();
            
            // Every FileStoreSetting row is cleared before inserting so old file types do not
            // linger: if five types were stored and three are saved now, ids 3 and 4 would
            // otherwise survive and be read back by FetchFileStoreSettings.
            connection.Execute(SqlConstants.SqlDeleteSettings, userProfileConnectionId, MobileSettingPaths.PathFileStoreSetting);

            // maximum filesize
            connection.Execute(SqlConstants.SqlInsertSettings, userProfileConnectionId, MobileSettingPaths.PathFileStoreSettingMaximumFileSizeKb,
                settings.MaximumFileSizeKb.GetType().Name, settings.MaximumFileSizeKb);

            // total size limit
            connection.Execute(SqlConstants.SqlInsertSettings, userProfileConnectionId, MobileSettingPaths.PathFileStoreSettingTotalSizeLimitMb,
                settings.TotalSizeLimitMb.GetType().Name, settings.TotalSizeLimitMb);

            // Modified on
            connection.Execute(SqlConstants.SqlInsertSettings, userProfileConnectionId, MobileSettingPaths.PathFileStoreSettingModifiedOn,
                settings.ModifiedOn.GetType().Name, settings.ModifiedOn);

            // filetypes
            var count = 0;
            // File types are numbered from 0 in list order, so the first type's extension goes to
            // FileStoreSetting\FileType\0\Extension, and each type always gets all three of its
            // rows.
            foreach (var fileType in settings.FileTypes)
            {
                connection.Execute(SqlConstants.SqlInsertSettings, userProfileConnectionId,
                    MobileSettingPaths.PathFileTypeExtension(count.ToString()), fileType.Extension.GetType().Name, fileType.Extension);
                connection.Execute(SqlConstants.SqlInsertSettings, userProfileConnectionId,
                   MobileSettingPaths.PathFileTypeMimeType(count.ToString()), fileType.MimeType.GetType().Name, fileType.MimeType);
                connection.Execute(SqlConstants.SqlInsertSettings, userProfileConnectionId,
                   MobileSettingPaths.PathFileTypeGroupName(count.ToString()), fileType.GroupName.GetType().Name, fileType.GroupName);
                count++;
            }

            // Releases the point taken at the start, after the delete and all inserts.
            connection.Release(transactionPoint);
        }

        private void SaveListGroupingColumn(IDbConnection connection, int userProfileConnectionId, ListGroupingColumn listGroupingColumn, ListType listType)
        {
            var transactionPoint = connection.SaveTransactionPoint();

            string deleteSql = SqlConstants.SqlDeleteListGroupingColumns;
            // Deleting before inserting leaves at most one grouping row per profile and list type,
            // which matches the LIMIT 1 read; with a null column the delete alone clears the
            // setting.
            connection.Execute(deleteSql, userProfileConnectionId, listType);

            if (listGroupingColumn != null)
            {
                string insertSql = SqlConstants.SqlInsertListGroupingColumn;

                connection.Execute(insertSql, userProfileConnectionId, listType, listGroupingColumn.SeqNr, listGroupingColumn.ColumnName);
            }

            connection.Release(transactionPoint);
        }

        private void SaveListSortingColumn(IDbConnection connection, int userProfileConnectionId, ListSortingColumn listSortingColumn, ListType listType, bool sortAscending)
        {
            var transactionPoint = connection.SaveTransactionPoint();

            string deleteSql = SqlConstants.SqlDeleteListSortingColumns;
            // Same delete-then-optional-insert order as the grouping save, so a null column leaves
            // no sorting row and FetchListSortingColumnAsync returns null.
            connection.Execute(deleteSql, userProfileConnectionId, listType);

            if (listSortingColumn != null)
            {
                string insertSql = SqlConstants.SqlInsertListSortingColumn;

                // sortAscending goes into the IsAscending column that FetchListSortOrderAsync
                // reads.
                connection.Execute(insertSql, userProfileConnectionId, listType, listSortingColumn.SeqNr, listSortingColumn.ColumnName, sortAscending);
            }

            connection.Release(transactionPoint);
        }

        private void SaveSystemOptions(IDbConnection connection, int userProfileConnectionId, SystemOptions systemOptions)
        {
            var transactionPoint = connection.SaveTransactionPoint();

            string deleteSql = SqlConstants.SqlDeleteSettings;
            var pathToPreserve = MobileSettingPaths.PathSystemOption;
            // The pattern SystemOption\% removes every system option row, TargetStatus sub-paths
            // included, so an option that is null in systemOptions leaves no row behind after the
            // save.
            connection.Execute(deleteSql, userProfileConnectionId, pathToPreserve);

            string sql = SqlConstants.SqlInsertSettings;

            // SignOff is written with no check, as is WorkSignOffSignatureOption at the end; the
            // other options are nullable and get a row only when they have a value.
            connection.Execute(sql, userProfileConnectionId, MobileSettingPaths.PathSystemOptionSignOffOption,
                    systemOptions.SignOff.GetType().Name, systemOptions.SignOff);

            if (systemOptions.UseRequisitions.HasValue)
            {
                // GetType on a nullable that has a value returns the underlying type, so the Type
                // column receives Boolean here, not a Nullable name.
                connection.Execute(sql, userProfileConnectionId, MobileSettingPaths.PathSystemOptionUseRequisitions,
                        systemOptions.UseRequisitions.GetType().Name, systemOptions.UseRequisitions);
            }

            if (systemOptions.UseMaterialManager.HasValue)
            {
                connection.Execute(sql, userProfileConnectionId, MobileSettingPaths.PathSystemOptionUseMaterialManager,
                        systemOptions.UseMaterialManager.GetType().Name, systemOptions.UseMaterialManager);
            }

            if (systemOptions.CheckStatusChangeWhenComplete.HasValue)
            {
                connection.Execute(sql, userProfileConnectionId, MobileSettingPaths.PathSystemOptionCheckStatusChangeWhenComplete,
                        systemOptions.CheckStatusChangeWhenComplete.GetType().Name, systemOptions.CheckStatusChangeWhenComplete);
            }

            if (systemOptions.AllowNoLabourFeedbackOnClosedWorkOrders.HasValue)
            {
                connection.Execute(sql, userProfileConnectionId, MobileSettingPaths.PathSystemOptionAllowNoLabourFeedbackOnClosedWorkOrders,
                        systemOptions.AllowNoLabourFeedbackOnClosedWorkOrders.GetType().Name, systemOptions.AllowNoLabourFeedbackOnClosedWorkOrders);
            }
            // The two target-status options sit one level deeper, under
            // SystemOption\TargetStatus\, and the earlier delete still covers them.
            if (systemOptions.SubmitActionWorkOrderStatusBaseStatus.HasValue)
            {
                connection.Execute(sql, userProfileConnectionId, MobileSettingPaths.PathSystemOptionTargetStatusSubmitActionWorkOrderStatusBaseStatus,
                        systemOptions.SubmitActionWorkOrderStatusBaseStatus.GetType().Name, systemOptions.SubmitActionWorkOrderStatusBaseStatus);
            }

            if (systemOptions.SignOffActionWorkOrderStatusBaseStatus.HasValue)
            {
                connection.Execute(sql, userProfileConnectionId, MobileSettingPaths.PathSystemOptionTargetStatusSignOffActionWorkOrderStatusBaseStatus,
                        systemOptions.SignOffActionWorkOrderStatusBaseStatus.GetType().Name, systemOptions.SignOffActionWorkOrderStatusBaseStatus);
            }

            if (systemOptions.AutomaticallyCreateLabourFromStartPauseStop.HasValue)
            {
                connection.Execute(sql, userProfileConnectionId, MobileSettingPaths.PathSystemOptionAutomaticallyCreateLabourFromStartPauseStop,
                        systemOptions.AutomaticallyCreateLabourFromStartPauseStop.GetType().Name, systemOptions.AutomaticallyCreateLabourFromStartPauseStop);
            }

            if (systemOptions.WorkTaskScanToStart.HasValue)
            {
                connection.Execute(sql, userProfileConnectionId, MobileSettingPaths.PathSystemOptionWorkTaskScanToStart,
                    systemOptions.WorkTaskScanToStart.GetType().Name, systemOptions.WorkTaskScanToStart);
            }

            if (systemOptions.WorkOrderAssignStaffMember.HasValue)
            {
                connection.Execute(sql, userProfileConnectionId, MobileSettingPaths.PathSystemOptionWorkOrderAssignStaffMember,
                    systemOptions.WorkOrderAssignStaffMember.GetType().Name, systemOptions.WorkOrderAssignStaffMember);
            }
            if (systemOptions.DelayedSignOffAndPdfFilling.HasValue)
            {
                connection.Execute(sql, userProfileConnectionId, MobileSettingPaths.PathSystemOptionDelayedSignOffAndPdfFilling,
                    systemOptions.DelayedSignOffAndPdfFilling.GetType().Name, systemOptions.DelayedSignOffAndPdfFilling);
            }

            connection.Execute(sql, userProfileConnectionId, MobileSettingPaths.PathSystemOptionWorkSignOffSignatureOption,
                    systemOptions.WorkSignOffSignatureOption.GetType().Name, systemOptions.WorkSignOffSignatureOption);

            // Releases the point after the delete and every insert for the options.
            connection.Release(transactionPoint);
        }
    }
}
