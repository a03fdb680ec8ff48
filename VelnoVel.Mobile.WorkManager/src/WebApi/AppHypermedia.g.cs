using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using MvvmCross;
using VelnoVel.Core.Net.Http.Hypermedia;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Plugins.Network;

namespace VelnoVel.Mobile.WorkManager.WebApi
{
	public class AppHypermedia : IAppHypermedia
	{
		private readonly IHypermediaResourceCache _cache;

		public AppHypermedia()
		{
            _cache = new HypermediaResourceCache();
        }

		public async Task<HypermediaAction> CreateSyncProfileAction(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

			var ret = resource.Actions.Rel<HypermediaAction>("CreateSyncProfile");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Action Rel: {0}", "CreateSyncProfile");
			}

			return ret;
		}

		public async Task<HypermediaAction> DeleteSyncProfileBatchAction(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

			var ret = resource.Actions.Rel<HypermediaAction>("DeleteSyncProfileBatch");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Action Rel: {0}", "DeleteSyncProfileBatch");
			}

			return ret;
		}

		public async Task<HypermediaAction> DeleteWorkOrderAttachmentAction(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

			var ret = resource.Actions.Rel<HypermediaAction>("DeleteFile");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Action Rel: {0}", "DeleteFile");
			}

			return ret;
		}

		public async Task<HypermediaAction> DeleteWorkOrderDowntimeAction(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

			var ret = resource.Actions.Rel<HypermediaAction>("DeleteDowntime");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Action Rel: {0}", "DeleteDowntime");
			}

			return ret;
		}

		public async Task<HypermediaAction> DeleteWorkTaskSpareAction(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

			var ret = resource.Actions.Rel<HypermediaAction>("DeleteSpare");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Action Rel: {0}", "DeleteSpare");
			}

			return ret;
		}

		public async Task<HypermediaLink> FetchDocumentAttachmentLink(string serverUrl, string connectionName)
		{
			var resource = await GetDocumentFileResource(serverUrl, connectionName);

            var ret = resource.Links.Rel<HypermediaLink>("GetContent");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Link Rel: {0}", "GetContent");
			}

			return ret;
		}

		public async Task<HypermediaLink> FetchMobileProfileLink(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Links.Rel<HypermediaLink>("MobileProfile");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Link Rel: {0}", "MobileProfile");
			}

			return ret;
		}

		public async Task<HypermediaLink> FetchSettingsFileStoreLink(string serverUrl, string connectionName)
		{
			var resource = await GetSettingsResource(serverUrl, connectionName);

            var ret = resource.Links.Rel<HypermediaLink>("FileStoreSettings");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Link Rel: {0}", "FileStoreSettings");
			}

			return ret;
		}

		public async Task<HypermediaLink> FetchSystemOptionsLink(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Links.Rel<HypermediaLink>("SystemOptions");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Link Rel: {0}", "SystemOptions");
			}

			return ret;
		}

		public async Task<HypermediaLink> FetchWorkOrderAttachmentLink(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Links.Rel<HypermediaLink>("GetContent");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Link Rel: {0}", "GetContent");
			}

			return ret;
		}

		public async Task<HypermediaLink> FetchWorkOrdersLink(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Links.Rel<HypermediaLink>("List");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Link Rel: {0}", "List");
			}

			return ret;
		}

		public async Task<HypermediaAction> GenerateAutoLoginTokenAction(string serverUrl, string connectionName)
		{
			var resource = await GetConnectionResource(serverUrl, connectionName);

            var ret = resource.Actions.Rel<HypermediaAction>("IdentityAutoLoginToken");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Action Rel: {0}", "IdentityAutoLoginToken");
			}

			return ret;
		}

		public async Task<HypermediaLink> GetAssetComponentInfoLink(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Links.Rel<HypermediaLink>("AssetComponentId");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Link Rel: {0}", "AssetComponentId");
			}

			return ret;
		}

		public async Task<HypermediaLink> GetAssetComponentLookupLink(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Links.Rel<HypermediaLink>("ComponentId");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Link Rel: {0}", "ComponentId");
			}

			return ret;
		}

		public async Task<HypermediaLink> GetAssetLookupLink(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Links.Rel<HypermediaLink>("AssetId");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Link Rel: {0}", "AssetId");
			}

			return ret;
		}

		public async Task<HypermediaLink> GetAutoLoginTokenLink(string serverUrl, string connectionName)
		{
			var resource = await GetConnectionResource(serverUrl, connectionName);

            var ret = resource.Links.Rel<HypermediaLink>("IdentityAutoLoginToken");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Action Rel: {0}", "IdentityAutoLoginToken");
			}

			return ret;
		}

		public async Task<HypermediaLink> GetCodedNonStockItemLookupLink(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Links.Rel<HypermediaLink>("CodedNonStockItemId");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Link Rel: {0}", "CodedNonStockItemId");
			}

			return ret;
		}

		public async Task<HypermediaLink> GetComponentFailureLookupLink(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Links.Rel<HypermediaLink>("FailureId");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Link Rel: {0}", "FailureId");
			}

			return ret;
		}

		public async Task<HypermediaLink> GetComponentFailureTypeLookupLink(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Links.Rel<HypermediaLink>("FailureTypeId");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Link Rel: {0}", "FailureTypeId");
			}

			return ret;
		}

		public async Task<HypermediaLink> GetComponentRepairTypeLookupLink(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Links.Rel<HypermediaLink>("RepairTypeId");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Link Rel: {0}", "RepairTypeId");
			}

			return ret;
		}

		public async Task<HypermediaLink> GetComponentRootCauseLookupLink(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Links.Rel<HypermediaLink>("RootCauseId");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Link Rel: {0}", "RootCauseId");
			}

			return ret;
		}

		public async Task<HypermediaLink> GetStockItemLookupLink(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Links.Rel<HypermediaLink>("StockItemId");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Link Rel: {0}", "StockItemId");
			}

			return ret;
		}

		public async Task<HypermediaLink> GetSupplierLookupLink(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Links.Rel<HypermediaLink>("SupplierId");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Link Rel: {0}", "SupplierId");
			}

			return ret;
		}

		public async Task<HypermediaLink> GetSyncProfileDataLink(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

			var ret = resource.Links.Rel<HypermediaLink>("GetSyncProfileChanges");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Link Rel: {0}", "GetSyncProfileChanges");
			}

			return ret;
		}

		public async Task<HypermediaLink> GetTimeLossReasonLookupLink(string serverUrl, string serverConnectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, serverConnectionName);

            var ret = resource.Links.Rel<HypermediaLink>("TimeLossReasonId");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Link Rel: {0}", "TimeLossReasonId");
			}

			return ret;
		}

		public async Task<HypermediaLink> GetUnitOfMeasureLookupLink(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Links.Rel<HypermediaLink>("UnitOfMeasureId");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Link Rel: {0}", "UnitOfMeasureId");
			}

			return ret;
		}

		public async Task<HypermediaLink> GetWarehouseLookupLink(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Links.Rel<HypermediaLink>("WarehouseId");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Link Rel: {0}", "WarehouseId");
			}

			return ret;
		}

		public async Task<HypermediaLink> GetWorkOrderLink(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Links.Rel<HypermediaLink>("GetById");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Link Rel: {0}", "GetById");
			}

			return ret;
		}

		public async Task<HypermediaAction> InsertWorkLabourAction(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Actions.Rel<HypermediaAction>("InsertLabourItemFeedback");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Action Rel: {0}", "InsertLabourItemFeedback");
			}

			return ret;
		}

		public async Task<HypermediaAction> InsertWorkOrderAction(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

			var ret = resource.Actions.Rel<HypermediaAction>("InsertWorkOrder");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Action Rel: {0}", "InsertWorkOrder");
			}

			return ret;
		}

		public async Task<HypermediaAction> InsertWorkOrderAttachmentAction(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

			var ret = resource.Actions.Rel<HypermediaAction>("InsertFile");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Action Rel: {0}", "InsertFile");
			}

			return ret;
		}

		public async Task<HypermediaAction> InsertWorkOrderDowntimeAction(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Actions.Rel<HypermediaAction>("InsertDowntimeFeedback");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Action Rel: {0}", "InsertDowntimeFeedback");
			}

			return ret;
		}

		public async Task<HypermediaAction> InsertWorkTaskSpareAction(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Actions.Rel<HypermediaAction>("InsertSpareFeedback");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Action Rel: {0}", "InsertSpareFeedback");
			}

			return ret;
		}

		public async Task<HypermediaAction> PauseAction(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Actions.Rel<HypermediaAction>("WorkPause");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Action Rel: {0}", "WorkPause");
			}

			return ret;
		}

		public async Task<HypermediaAction> RenameWorkOrderAttachmentAction(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

			var ret = resource.Actions.Rel<HypermediaAction>("RenameFile");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Action Rel: {0}", "RenameFile");
			}

			return ret;
		}

		public async Task<HypermediaAction> ResumeAction(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Actions.Rel<HypermediaAction>("WorkResume");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Action Rel: {0}", "WorkResume");
			}

			return ret;
		}

		public async Task<HypermediaAction> ReadAction(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Actions.Rel<HypermediaAction>("WorkRead");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Action Rel: {0}", "WorkRead");
			}

			return ret;
		}

		public async Task<HypermediaAction> SaveWorkOrderAction(string serverUrl, string connectionName, HttpMethod httpMethod)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Actions.Rel<HypermediaAction>("UpdateFeedback", httpMethod);
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Action Rel: {0}", "UpdateFeedback");
			}

			return ret;
		}

		public async Task<HypermediaAction> SaveWorkOrderDowntimeAction(string serverUrl, string connectionName, HttpMethod httpMethod)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Actions.Rel<HypermediaAction>("InsertDowntimeFeedback", httpMethod);
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Action Rel: {0}", "InsertDowntimeFeedback");
			}

			return ret;
		}

		public async Task<HypermediaAction> SaveWorkTaskAction(string serverUrl, string connectionName, HttpMethod httpMethod)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Actions.Rel<HypermediaAction>("UpdateTaskFeedback", httpMethod);
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Action Rel: {0}", "UpdateTaskFeedback");
			}

			return ret;
		}

		public async Task<HypermediaAction> SignoffAction(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Actions.Rel<HypermediaAction>("WorkSignOff");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Action Rel: {0}", "WorkSignOff");
			}

			return ret;
		}

		public async Task<HypermediaAction> StartAction(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Actions.Rel<HypermediaAction>("WorkStart");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Action Rel: {0}", "WorkStart");
			}

			return ret;
		}

		public async Task<HypermediaAction> StartWorkTaskAction(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Actions.Rel<HypermediaAction>("WorkTaskStart");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Action Rel: {0}", "WorkTaskStart");
			}

			return ret;
		}

		public async Task<HypermediaAction> StopAction(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Actions.Rel<HypermediaAction>("WorkStop");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Action Rel: {0}", "WorkStop");
			}

			return ret;
		}

		public async Task<HypermediaAction> SubmitAction(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Actions.Rel<HypermediaAction>("WorkSubmit");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Action Rel: {0}", "WorkSubmit");
			}

			return ret;
		}

		public async Task<HypermediaAction> UpdateWorkLabourAction(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Actions.Rel<HypermediaAction>("UpdateLabourItemFeedback");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Action Rel: {0}", "UpdateLabourItemFeedback");
			}

			return ret;
		}

		public async Task<HypermediaAction> UpdateWorkOrderAttachmentAction(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Actions.Rel<HypermediaAction>("UpdateFile");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Action Rel: {0}", "UpdateFile");
			}

			return ret;
		}

		public async Task<HypermediaAction> UpdateWorkOrderDowntimeAction(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Actions.Rel<HypermediaAction>("UpdateDowntimeFeedback");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Action Rel: {0}", "UpdateDowntimeFeedback");
			}

			return ret;
		}

		public async Task<HypermediaAction> UpdateWorkTaskSpareAction(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Actions.Rel<HypermediaAction>("UpdateSpareFeedback");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Action Rel: {0}", "UpdateSpareFeedback");
			}

			return ret;
		}

		public async Task<HypermediaLink> GetAssetComponentLink(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Links.Rel<HypermediaLink>("GetById");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Link Rel: {0}", "GetById");
			}

			return ret;
		}

		private async Task<IHypermediaResource> GetConnectionResource(string serverUrl, string connectionName)
		{
			var baseApiUrl = new Uri(serverUrl);
			var resource = await HypermediaResourceExplorer.Discover(Mxp.Platform.WebApi().CreateRestClient(baseApiUrl, null))
									   .Explore(new ConnectionResourceFilter(connectionName))
									   .Go(_cache);

			if (resource == null || resource.Items.Count == 0)
			{
			    throw new MxpException("Cannot locate Identity Resource");
			}

			return resource.Items[0];
		}

		private async Task<IHypermediaResource> GetDocumentFileResource(string serverUrl, string connectionName)
		{
			var baseApiUrl = new Uri(serverUrl);
			var resource = await HypermediaResourceExplorer.Discover(Mxp.Platform.WebApi().CreateRestClient(baseApiUrl, null))
									   .Explore(new ConnectionResourceFilter(connectionName))
									   .Explore(new MenuLinkFilter("ACCF"))
									   .Go(_cache);

			if (resource == null || resource.Items.Count == 0)
			{
			    throw new MxpException("Cannot locate ExpressFeedback Resource");
			}

			return resource.Items[0];
		}

		private async Task<IHypermediaResource> GetExpressFeedbackResource(string serverUrl, string connectionName)
		{
			var baseApiUrl = new Uri(serverUrl);
			var resource = await HypermediaResourceExplorer.Discover(Mxp.Platform.WebApi().CreateRestClient(baseApiUrl, null))
									   .Explore(new ConnectionResourceFilter(connectionName))
									   .Explore(new MenuLinkFilter("WPC"))
									   .Explore(new MenuLinkFilter("ExpressFeedback"))
									   .Go(_cache);

			if (resource == null || resource.Items.Count == 0)
			{
			    throw new MxpException("Cannot locate ExpressFeedback Resource");
			}

			return resource.Items[0];
		}

		private async Task<IHypermediaResource> GetSettingsResource(string serverUrl, string connectionName)
		{
			var baseApiUrl = new Uri(serverUrl);
			var resource = await HypermediaResourceExplorer.Discover(Mxp.Platform.WebApi().CreateRestClient(baseApiUrl, null))
									   .Explore(new ConnectionResourceFilter(connectionName))
									   .Explore(new MenuLinkFilter("Settings"))
									   .Go(_cache);

			if (resource == null || resource.Items.Count == 0)
			{
			    throw new MxpException("Cannot locate Settings Resource");
			}

			return resource.Items[0];
		}

		public async Task<HypermediaAction> UploadTemporaryDocumentAction(string serverUrl, string connectionName)
		{
			var resource = await GetExpressFeedbackResource(serverUrl, connectionName);

            var ret = resource.Actions.Rel<HypermediaAction>("TempFileUpload");
            if (ret == null)
			{
                throw new MxpException("Cannot locate Hypermedia for Action Rel: {0}", "TempFileUpload");
			}

			return ret;
		}
	}

}
