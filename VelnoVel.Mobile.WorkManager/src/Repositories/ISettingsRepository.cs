/*
 * Declares per-connection settings storage. It covers file store settings, system options
 * (fetched, saved or deleted), the work order statuses applicable to system options, and per-list
 * sorting and grouping choices keyed by ListType.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface ISettingsRepository
    {
        Task<FileStoreSettings> FetchFileStoreSettingsAsync(int userProfileConnectionId, Notification results);

        Task<Notification> SaveFileStoreSettingsAsync(int userProfileConnectionId, FileStoreSettings settings);

        Task<SystemOptions> FetchSystemOptionsAsync(int userProfileConnectionId, Notification results);

        Task<Notification> SaveSystemOptionsAsync(int userProfileConnectionId, SystemOptions systemOptions);
        Task<Notification> DeleteSystemOptionAsync(int userProfileConnectionId);
        //SystemOptionsApplicableWorkOrderStatus
        Task<List<SystemOptionsApplicableWorkOrderStatus>> FetchSystemOptionsApplicableWorkOrderStatusesAsync(int userProfileConnectionId, Notification results);
        Task<ListSortingColumn> FetchListSortingColumnAsync(int userProfileConnectionId, ListType listType, Notification results);
        Task<ListGroupingColumn> FetchListGroupingColumnAsync(int userProfileConnectionId, ListType listType, Notification results);
        /// <summary>
        /// Saves sortAscending with the column, though FetchListSortingColumnAsync returns only a
        /// ListSortingColumn; a ListSortOrder comes from its own fetch.
        /// </summary>
        Task<Notification> SaveListSortingColumnAsync(int userProfileConnectionId, ListSortingColumn listSortingColumn, ListType listType, bool sortAscending);
        Task<Notification> SaveListGroupingColumnAsync(int userProfileConnectionId, ListGroupingColumn listGroupingColumn, ListType listType);
        Task<ListSortOrder> FetchListSortOrderAsync(int userProfileConnectionId, ListType listType, Notification results);
    }
}
