/*
 * Declares the asynchronous contract through which work manager code asks a server for hypermedia
 * entries. Every member takes a server URL and a connection name and yields either a
 * HypermediaLink or a HypermediaAction. Every Fetch and Get member yields a link, while insert,
 * update, delete, save, workflow and token members yield actions. The interface holds no state and
 * sets no call order of its own, so caching, lookup and failure behaviour rest entirely with the
 * implementation.
 */
using System.Net.Http;
using System.Threading.Tasks;
using VelnoVel.Core.Net.Http.Hypermedia;

namespace VelnoVel.Mobile.WorkManager.WebApi
{
    /// <summary>
    /// No member carries a server or connection of its own, so one implementation can serve several
    /// servers as long as each call passes the matching serverUrl and connectionName pair.
    /// </summary>
    public interface IAppHypermedia
    {
        Task<HypermediaLink> FetchDocumentAttachmentLink(string serverUrl, string connectionName);

        Task<HypermediaLink> FetchMobileProfileLink(string serverUrl, string connectionName);

        Task<HypermediaLink> FetchSettingsFileStoreLink(string serverUrl, string connectionName);
        
        Task<HypermediaLink> FetchSystemOptionsLink(string serverUrl, string connectionName);

        Task<HypermediaLink> FetchWorkOrderAttachmentLink(string serverUrl, string connectionName);

        Task<HypermediaLink> FetchWorkOrdersLink(string serverUrl, string connectionName);

        /// <summary>
        /// This member yields an action, while GetAutoLoginTokenLink further down yields a link for
        /// the same token, so a caller must pick by the return type it needs.
        /// </summary>
        Task<HypermediaAction> GenerateAutoLoginTokenAction(string serverUrl, string connectionName);

        Task<HypermediaLink> GetAssetComponentInfoLink(string serverUrl, string connectionName);

        Task<HypermediaLink> GetAssetComponentLookupLink(string serverUrl, string connectionName);

        Task<HypermediaLink> GetAssetLookupLink(string serverUrl, string connectionName);

        Task<HypermediaLink> GetAutoLoginTokenLink(string serverUrl, string connectionName);

        /// <summary>
        /// The second parameter is named serverConnectionName here and in several other members. It
        /// sits in the same position as connectionName, but callers using named arguments must
        /// write the name each member declares.
        /// </summary>
        Task<HypermediaLink> GetCodedNonStockItemLookupLink(string serverUrl, string serverConnectionName);

        Task<HypermediaLink> GetComponentFailureLookupLink(string serverUrl, string connectionName);

        Task<HypermediaLink> GetComponentFailureTypeLookupLink(string serverUrl, string connectionName);

        Task<HypermediaLink> GetComponentRepairTypeLookupLink(string serverUrl, string connectionName);

        Task<HypermediaLink> GetComponentRootCauseLookupLink(string serverUrl, string connectionName);

        Task<HypermediaLink> GetStockItemLookupLink(string serverUrl, string serverConnectionName);

        Task<HypermediaLink> GetSupplierLookupLink(string serverUrl, string serverConnectionName);

        /// <summary>
        /// Returns a link, whereas creating a sync profile and deleting a batch of them go through
        /// the actions near the end of the interface.
        /// </summary>
        Task<HypermediaLink> GetSyncProfileDataLink(string serverUrl, string connectionName);

        Task<HypermediaLink> GetTimeLossReasonLookupLink(string serverUrl, string serverConnectionName);

        Task<HypermediaLink> GetUnitOfMeasureLookupLink(string serverUrl, string connectionName);

        Task<HypermediaLink> GetWarehouseLookupLink(string serverUrl, string serverConnectionName);

        Task<HypermediaLink> GetWorkOrderLink(string serverUrl, string connectionName);

        Task<HypermediaAction> InsertWorkLabourAction(string serverUrl, string connectionName);

        Task<HypermediaAction> InsertWorkOrderAction(string serverUrl, string connectionName);
        
        Task<HypermediaAction> InsertWorkOrderAttachmentAction(string serverUrl, string connectionName);

        Task<HypermediaAction> InsertWorkOrderDowntimeAction(string serverUrl, string connectionName);

        Task<HypermediaAction> InsertWorkTaskSpareAction(string serverUrl, string connectionName);

        Task<HypermediaAction> RenameWorkOrderAttachmentAction(string serverUrl, string connectionName);

        Task<HypermediaAction> ResumeAction(string serverUrl, string connectionName);

        /// <summary>
        /// The caller supplies the HttpMethod, for example HttpMethod.Post or HttpMethod.Put, and
        /// the interface puts no limit on which one is passed. The two Save members that follow
        /// take the same extra argument.
        /// </summary>
        Task<HypermediaAction> SaveWorkOrderAction(string serverUrl, string connectionName, HttpMethod httpMethod);

        Task<HypermediaAction> SaveWorkTaskAction(string serverUrl, string connectionName, HttpMethod httpMethod);

        Task<HypermediaAction> SaveWorkOrderDowntimeAction(string serverUrl, string connectionName, HttpMethod httpMethod);

        Task<HypermediaAction> SignoffAction(string serverUrl, string connectionName);

        Task<HypermediaAction> StartAction(string serverUrl, string connectionName);
        
        Task<HypermediaAction> StartWorkTaskAction(string serverUrl, string serverConnectionName);

        Task<HypermediaAction> SubmitAction(string serverUrl, string connectionName);

        Task<HypermediaAction> UpdateWorkLabourAction(string serverUrl, string connectionName);

        Task<HypermediaAction> UpdateWorkOrderAttachmentAction(string serverUrl, string connectionName);

        Task<HypermediaAction> UpdateWorkOrderDowntimeAction(string serverUrl, string connectionName);

        Task<HypermediaAction> UpdateWorkTaskSpareAction(string serverUrl, string connectionName);

        Task<HypermediaAction> UploadTemporaryDocumentAction(string serverUrl, string connectionName);

	    /// <summary>
	    /// The workflow actions are spread through the interface: Read, Pause and Stop here, and
	    /// Resume, Signoff, Start, StartWorkTask and Submit earlier, all with the same signature
	    /// shape.
	    /// </summary>
	    Task<HypermediaAction> ReadAction(string serverUrl, string connectionName);

	    Task<HypermediaAction> PauseAction(string serverUrl, string connectionName);

		Task<HypermediaAction> StopAction(string serverUrl, string connectionName);

		Task<HypermediaAction> CreateSyncProfileAction(string serverUrl,string connectionName);

		Task<HypermediaAction> DeleteSyncProfileBatchAction(string serverUrl,string connectionName);

		/// <summary>
		/// These Delete members cover attachments, downtime and task spares, matching the Insert
		/// and Update actions declared earlier for the same items.
		/// </summary>
		Task<HypermediaAction> DeleteWorkOrderAttachmentAction(string serverUrl,string connectionName);

		Task<HypermediaAction> DeleteWorkOrderDowntimeAction(string serverUrl,string connectionName);

		Task<HypermediaAction> DeleteWorkTaskSpareAction(string serverUrl,string connectionName);
    }
}
