/*
 * Runs paged, server-side searches for assets, asset components, component failure data,
 * spare-part stock, warehouses, suppliers and units of measure. Each public method turns its
 * arguments into an OData-style $filter expression, then either sends the request itself or hands
 * the filter to a private helper for that entity. A request starts from a link that the hypermedia
 * service resolves from the context's server URL and connection name. It gets $filter, $skip and
 * $top query parameters and is sent through an authenticated REST client that is created for the
 * call and disposed afterwards. Returned DTOs are mapped to model objects, and any exception
 * raised inside the request block goes to the context's HandleOperationException with the caller's
 * notification, leaving an empty list as the result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using RestSharp.Portable;
using VelnoVel.Core;
using VelnoVel.Core.Net.Http;
using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Plugins.Network.Http;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Plugins.Auth;
using VelnoVel.Mobile.WorkManager.Dto;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.WebApi;

namespace VelnoVel.Mobile.WorkManager.Services
{
	/// <summary>
	/// Holds no per-call state, so each lookup builds its own client and request from the two
	/// injected services.
	/// </summary>
	public class OnlineLookupService : IOnlineLookupService
	{
		/// <summary>
		/// Resolves the endpoint link for each lookup kind from the server URL and connection name
		/// in the operation context.
		/// </summary>
		private readonly IAppHypermedia _hypermedia;
		/// <summary>
		/// Creates the authenticated REST client that each lookup opens and disposes inside a using
		/// block.
		/// </summary>
		private readonly IWebApiFactory _webApi;

		public OnlineLookupService(IWebApiFactory webApi, IAppHypermedia hypermedia)
		{
			// The hypermedia service is needed by every lookup to obtain its endpoint, so a null
			// value is rejected at construction.
			Check.ArgumentNotNull(hypermedia, nameof(hypermedia));

			this._hypermedia = hypermedia;
			this._webApi = webApi;
		}

		/// <summary>
		/// Case-insensitive exact match on the asset barcode; the actual request and error handling
		/// are done by AssetLookupAsync.
		/// </summary>
		public async Task<List<Asset>> AssetBarcodeLookupAsync(string barCode, Notification notification, IOperationContext<WorkManagerContext> context, int skipCount, int takeCount)
		{
			Logger.Debug("Online Lookup Service - Barcode asset lookup");

			// The value is escaped before it is placed inside the single-quoted literal. For
			// example, barcode AB12 gives tolower(AssetBarCode) eq tolower('AB12'). A null barcode
			// is formatted as nothing, so the server receives tolower('').
			var filterString = string.Format(CultureInfo.CurrentUICulture, "tolower(AssetBarCode) eq tolower('{0}')", barCode?.EscapeQueryStringValue());
			return await AssetLookupAsync(filterString, notification, context, skipCount, takeCount);
		}

		public async Task<List<Asset>> AssetCodeAndSerialNumberLookupAsync(string searchPhrase, Notification notification, IOperationContext<WorkManagerContext> context, int skipCount, int takeCount)
		{
			Logger.Debug("Online Lookup Service - Fuzzy asset lookup");

			// The same escaped phrase fills both {0} slots, so one value is compared,
			// case-insensitively and exactly, against either the asset code or the serial number.
			var filterString = string.Format(CultureInfo.CurrentUICulture, "tolower(AssetCode) eq tolower('{0}') or tolower(AssetSerialNumber) eq tolower('{0}')", searchPhrase?.EscapeQueryStringValue());
			return await AssetLookupAsync(filterString, notification, context, skipCount, takeCount);
		}

	    /// <summary>
	    /// Lists the components of one asset, optionally narrowed by a phrase found in their code
	    /// or description. Unlike the asset lookups, the request is built here rather than in a
	    /// private helper.
	    /// </summary>
	    public async Task<List<AssetComponent>> AssetComponentLookupAsync(long assetId, string searchPhrase, Notification notification, IOperationContext<WorkManagerContext> context, int skipCount, int takeCount)
	    {
            Logger.Debug("Online Lookup Service: Asset compopnent lookup - Start");
            var components = new List<AssetComponent>();

            // The L suffix marks the number as a 64-bit literal in the OData filter syntax, so
            // asset 7 becomes AssetId eq 7L.
            var filterString = $"AssetId eq {assetId}L";

            // A null or empty phrase leaves only the asset condition, so every component of the
            // asset is paged back.
            if (!string.IsNullOrEmpty(searchPhrase))
            {
                // The or-pair is wrapped in parentheses so it binds under the AssetId condition.
                // With asset 7 and phrase pump the filter reads AssetId eq 7L and
                // (substringof(tolower('pump'),tolower(Code)) or
                // substringof(tolower('pump'),tolower(Description))). substringof takes the needle
                // first and the searched field second.
                filterString = filterString + $" and (substringof(tolower('{searchPhrase.EscapeQueryStringValue()}'),tolower(Code)) or substringof(tolower('{searchPhrase.EscapeQueryStringValue()}'),tolower(Description)))";
            }

            try
            {
                // The client carries the authentication taken from the context and is disposed
                // when the block ends, whether the call succeeds or throws.
                using (var restClient = _webApi.CreateAuthRestClient(context.AsAuthOperation()))
                {
                    // The endpoint link is resolved asynchronously for the current server
                    // connection before the request can be built.
                    var request = (RestRequest) RequestBuilder.CreateFor(await _hypermedia.GetAssetComponentLookupLink(context.Data.ServerUrl, context.Data.ServerConnectionName));
                    request.AddQueryParameter("$filter", filterString);
                    // $skip and $top page through the server's result set. For example, skipCount
                    // 20 with takeCount 10 asks for the 21st to 30th matches.
                    request.AddQueryParameter("$skip", skipCount);
                    request.AddQueryParameter("$top", takeCount);

                    var assetComponentLookupDtos = await restClient.GetLookupCollection<AssetComponentLookupDto>(request);
                    // Each DTO is converted to the app's AssetComponent model. The list replaces
                    // the empty one created at the start of the method.
                    components = assetComponentLookupDtos.Select(item => { return item.AsAssetComponent(); }).ToList();
                    Logger.Debug("Online Lookup Service: Asset compopnent lookup - Done");
                }
            }
            catch (Exception ex)
            {
                // The failure is reported through the context into the caller's notification
                // instead of propagating. components still holds the empty list created before the
                // try.
                context.HandleOperationException("OnlineLookupService: AssetComponentLookupAsync", ex, notification);
            }

            return components;
        }

        /// <summary>
        /// Substring search, ignoring case, across asset code, description and serial number. A row
        /// matches if any one of the three fields contains the phrase.
        /// </summary>
        public async Task<List<Asset>> AssetFuzzyLookupAsync(string searchPhrase, Notification notification, IOperationContext<WorkManagerContext> context, int skipCount, int takeCount)
        {
            Logger.Debug("Online Lookup Service - Fuzzy asset lookup");

            var filterString = string.Format(CultureInfo.CurrentUICulture, "substringof(tolower('{0}'),tolower(AssetCode)) or substringof(tolower('{0}'),tolower(Description)) or substringof(tolower('{0}'),tolower(AssetSerialNumber))", searchPhrase?.EscapeQueryStringValue());
			return await AssetLookupAsync(filterString, notification, context, skipCount, takeCount);
		}

		/// <summary>
		/// Failures for one component, optionally limited to one failure type and to a phrase in
		/// code or description. Each condition that is present is joined with and.
		/// </summary>
		public async Task<List<LookupFailure>> ComponentFailureLookupAsync(long componentId, Int64? failureTypeId, string searchPhrase, Notification notification, IOperationContext<WorkManagerContext> context, int skipCount, int takeCount)
		{
			Logger.Debug("Online Lookup Service - component failure lookup");

			var filterString = string.Format(CultureInfo.CurrentUICulture, "ComponentId eq {0}L", componentId);

			// With componentId 5 and failureTypeId 3 the filter so far is ComponentId eq 5L and
			// FailureTypeId eq 3L. A null type leaves only the component condition.
			if (failureTypeId.HasValue)
				filterString += string.Format(CultureInfo.CurrentUICulture, " and FailureTypeId eq {0}L", failureTypeId.Value);

			if (!string.IsNullOrEmpty(searchPhrase))
				filterString = filterString + $" and (substringof(tolower('{searchPhrase.EscapeQueryStringValue()}'),tolower(Code)) or substringof(tolower('{searchPhrase.EscapeQueryStringValue()}'),tolower(Description)))";

			// The second argument names the Insights timer that the private overload wraps around
			// the request.
			return await ComponentFailureLookupAsync(filterString, "LookupComponentFailure", notification, context, skipCount, takeCount);
		}

		/// <summary>
		/// Failure types for one component, with the same optional code/description phrase
		/// condition appended in parentheses.
		/// </summary>
		public async Task<List<LookupFailureType>> ComponentFailureTypeLookupAsync(long componentId, string searchPhrase, Notification notification, IOperationContext<WorkManagerContext> context, int skipCount, int takeCount)
		{
			Logger.Debug("Online Lookup Service - component failure type lookup");

			var filterString = string.Format(CultureInfo.CurrentUICulture, "ComponentId eq {0}L", componentId);

			if (!string.IsNullOrEmpty(searchPhrase))
				filterString = filterString + $" and (substringof(tolower('{searchPhrase.EscapeQueryStringValue()}'),tolower(Code)) or substringof(tolower('{searchPhrase.EscapeQueryStringValue()}'),tolower(Description)))";

			return await ComponentFailureTypeLookupAsync(filterString, "LookupComponentFailureType", notification, context, skipCount, takeCount);
		}

		/// <summary>
		/// Repair types for one component. The filter is built the same way as for failure types,
		/// then sent through the matching private overload.
		/// </summary>
		public async Task<List<LookupRepairType>> ComponentRepairTypeLookupAsync(long componentId, string searchPhrase, Notification notification, IOperationContext<WorkManagerContext> context, int skipCount, int takeCount)
		{
			Logger.Debug("Online Lookup Service - component repair type lookup");

			var filterString = string.Format(CultureInfo.CurrentUICulture, "ComponentId eq {0}L", componentId);

			if (!string.IsNullOrEmpty(searchPhrase))
				filterString = filterString + $" and (substringof(tolower('{searchPhrase.EscapeQueryStringValue()}'),tolower(Code)) or substringof(tolower('{searchPhrase.EscapeQueryStringValue()}'),tolower(Description)))";

			return await ComponentRepairTypeLookupAsync(filterString, "LookupComponentRepairType", notification, context, skipCount, takeCount);
		}

		/// <summary>
		/// Root causes for one component. The filter is built the same way as for failure types,
		/// then sent through the matching private overload.
		/// </summary>
		public async Task<List<LookupRootCause>> ComponentRootCauseLookupAsync(long componentId, string searchPhrase, Notification notification, IOperationContext<WorkManagerContext> context, int skipCount, int takeCount)
		{
			Logger.Debug("Online Lookup Service - component root cause lookup");

			var filterString = string.Format(CultureInfo.CurrentUICulture, "ComponentId eq {0}L", componentId);

			if (!string.IsNullOrEmpty(searchPhrase))
				filterString = filterString + $" and (substringof(tolower('{searchPhrase.EscapeQueryStringValue()}'),tolower(Code)) or substringof(tolower('{searchPhrase.EscapeQueryStringValue()}'),tolower(Description)))";

			return await ComponentRootCauseLookupAsync(filterString, "LookupComponentRootCause", notification, context, skipCount, takeCount);
		}

		/// <summary>
		/// Coded non-stock items in one warehouse for a work order. The work order goes into the
		/// URL path and the warehouse goes into the filter.
		/// </summary>
		public async Task<List<LookupCodedNonStockItem>> CodedNonStockItemLookupAsync(long workOrderId, long warehouseId, string searchPhrase, Notification notification, IOperationContext<WorkManagerContext> context, int skipCount, int takeCount)
		{
			Logger.Debug("Online Lookup Service:  LookupCodedNonStockItem lookup - Start");

			var codedNonStockItems = new List<LookupCodedNonStockItem>();
			// The filter always starts from the warehouse condition, so it is never null here.
			var filterString = string.Format(CultureInfo.CurrentUICulture, "WarehouseId eq {0}L", warehouseId);

			if (!string.IsNullOrEmpty(searchPhrase))
				filterString = filterString + $" and (substringof(tolower('{searchPhrase.EscapeQueryStringValue()}'),tolower(Code)) or substringof(tolower('{searchPhrase.EscapeQueryStringValue()}'),tolower(Description)))";

			try
			{
				using (var restClient = _webApi.CreateAuthRestClient(context.AsAuthOperation()))
				{
					var request = (RestRequest) RequestBuilder.CreateFor(await _hypermedia.GetCodedNonStockItemLookupLink(context.Data.ServerUrl, context.Data.ServerConnectionName));
					// Fills the workOrderId placeholder in the resolved link's URL template rather
					// than adding a query parameter.
					request.AddUrlSegment("workOrderId", workOrderId);

					// Because the filter always holds the warehouse condition in this method,
					// $filter is always sent.
					if (filterString != null)
						request.AddQueryParameter("$filter", filterString);

					request.AddQueryParameter("$skip", skipCount);
					request.AddQueryParameter("$top", takeCount);

					// The timer wraps both the network call and the mapping, so the reported time
					// includes the DTO conversion.
					using (Insights.TrackWithTimer("LookupWarehouses"))
					{
						var codedNonStockItemLookupDtos = await restClient.GetLookupCollection<CodedNonStockItemLookupDto>(request);
						codedNonStockItems =
							codedNonStockItemLookupDtos.Select(item => { return item.AsCodedNonStockItem(); }).ToList();
						Logger.Debug("Online Lookup Service: LookupCodedNonStockItem lookup - Done");
					}
				}
			}
			catch (Exception ex)
			{
				// On failure the method returns the empty list created at its start.
				context.HandleOperationException("OnlineLookupService: CodedNonStockItemLookupAsync", ex, notification);
			}
			return codedNonStockItems;
		}

		/// <summary>
		/// Stock items in one warehouse for a work order, built like the coded non-stock lookup but
		/// without an Insights timer.
		/// </summary>
		public async Task<List<StockItem>> StockItemLookupAsync(long workOrderId, long warehouseId, string searchPhrase, Notification notification, IOperationContext<WorkManagerContext> context, int skipCount, int takeCount)
		{
			Logger.Debug("Online Lookup Service:  Spare StockItem lookup - Start");

			var stockItems = new List<StockItem>();

            var filterString = string.Format(CultureInfo.CurrentUICulture, "WarehouseId eq {0}L", warehouseId);

            if (!string.IsNullOrEmpty(searchPhrase))
                filterString = filterString + $" and (substringof(tolower('{searchPhrase.EscapeQueryStringValue()}'),tolower(Code)) or substringof(tolower('{searchPhrase.EscapeQueryStringValue()}'),tolower(Description)))";

            try
			{
				using (var restClient = _webApi.CreateAuthRestClient(context.AsAuthOperation()))
				{
					var request = (RestRequest) RequestBuilder.CreateFor(await _hypermedia.GetStockItemLookupLink(context.Data.ServerUrl, context.Data.ServerConnectionName));
					// The work order fills the URL template segment, while warehouse and phrase
					// constrain the results through $filter.
					request.AddUrlSegment("workOrderId", workOrderId);

					if (filterString != null)
						request.AddQueryParameter("$filter", filterString);

					request.AddQueryParameter("$skip", skipCount);
					request.AddQueryParameter("$top", takeCount);

					var stockItemLookupDtos = await restClient.GetLookupCollection<StockItemLookupDto>(request);
					stockItems = stockItemLookupDtos.Select(item => { return item.AsStockItem(); }).ToList();
					Logger.Debug("Online Lookup Service: Spare StockItem lookup - Done");
				}
			}
			catch (Exception ex)
			{
				context.HandleOperationException("OnlineLookupService: StockItemLookupAsync", ex, notification);
			}
			// This holds either the mapped page or, after an exception, the empty list created at
			// the start.
			return stockItems;
		}

		/// <summary>
		/// Warehouses available to a work order, optionally filtered by a phrase in code or
		/// description.
		/// </summary>
		public async Task<List<LookupWarehouse>> WarehouseLookupAsync(long workOrderId, string searchPhrase, Notification notification, IOperationContext<WorkManagerContext> context, int skipCount, int takeCount)
		{
			Logger.Debug("Online Lookup Service:  Spare LookupWarehouse lookup - Start");

			var warehouses = new List<LookupWarehouse>();
			// Stays null when no phrase is given, which causes the $filter parameter to be left
			// out entirely.
			string filterString = null;

            if (!string.IsNullOrEmpty(searchPhrase))
                filterString = $"substringof(tolower('{searchPhrase.EscapeQueryStringValue()}'),tolower(Code)) or substringof(tolower('{searchPhrase.EscapeQueryStringValue()}'),tolower(Description))";

            try
			{
				using (var restClient = _webApi.CreateAuthRestClient(context.AsAuthOperation()))
				{
					var request = (RestRequest) RequestBuilder.CreateFor(await _hypermedia.GetWarehouseLookupLink(context.Data.ServerUrl, context.Data.ServerConnectionName));
					request.AddUrlSegment("workOrderId", workOrderId);
					// With no phrase only paging is applied, and the server returns an unfiltered
					// page of warehouses.
					if (filterString != null)
						request.AddQueryParameter("$filter", filterString);
					request.AddQueryParameter("$skip", skipCount);
					request.AddQueryParameter("$top", takeCount);

					var warehouseLookupDtos = await restClient.GetLookupCollection<WarehouseLookupDto>(request);
					warehouses = warehouseLookupDtos.Select(item => { return item.AsWarehouse(); }).ToList();
					Logger.Debug("Online Lookup Service: Spare LookupWarehouse lookup - Done");
				}
			}
			catch (Exception ex)
			{
				context.HandleOperationException("OnlineLookupService: WarehouseLookupAsync", ex, notification);
			}
			return warehouses;
		}

		/// <summary>
		/// Suppliers available to a work order, with the same optional phrase filter and paging as
		/// the warehouse lookup.
		/// </summary>
		public async Task<List<LookupSupplier>> SupplierLookupAsync(long workOrderId, string searchPhrase, Notification notification, IOperationContext<WorkManagerContext> context, int skipCount, int takeCount)
		{
			Logger.Debug("Online Lookup Service:  Spare LookupSupplier lookup - Start");

			var suppliers = new List<LookupSupplier>();
			string filterString = null;

            if (!string.IsNullOrEmpty(searchPhrase))
                filterString = $"substringof(tolower('{searchPhrase.EscapeQueryStringValue()}'),tolower(Code)) or substringof(tolower('{searchPhrase.EscapeQueryStringValue()}'),tolower(Description))";

            try
			{
				using (var restClient = _webApi.CreateAuthRestClient(context.AsAuthOperation()))
				{
					var request = (RestRequest) RequestBuilder.CreateFor(await _hypermedia.GetSupplierLookupLink(context.Data.ServerUrl, context.Data.ServerConnectionName));
					request.AddUrlSegment("workOrderId", workOrderId);
					if (filterString != null)
						request.AddQueryParameter("$filter", filterString);
					request.AddQueryParameter("$skip", skipCount);
					request.AddQueryParameter("$top", takeCount);

					// The timer spans the request and the mapping to LookupSupplier models.
					using (Insights.TrackWithTimer("LookupWarehouses"))
					{
						var supplierLookupDtos = await restClient.GetLookupCollection<SupplierLookupDto>(request);
						suppliers = supplierLookupDtos.Select(item => { return item.AsSupplier(); }).ToList();
						Logger.Debug("Online Lookup Service: Spare LookupSupplier lookup - Done");
					}
				}
			}
			catch (Exception ex)
			{
				context.HandleOperationException("OnlineLookupService: SupplierLookupAsync", ex, notification);
			}
			return suppliers;
		}

		/// <summary>
		/// Units of measure for a work order. Here the notification that receives any error is the
		/// parameter named results.
		/// </summary>
		public async Task<List<LookupUnitOfMeasurement>> UnitOfMeasurementLookupAsync(long workOrderId, string searchPhrase, Notification results, IOperationContext<WorkManagerContext> context, int skipCount, int takeCount)
		{
			Logger.Debug("Online Lookup Service:  Spare UnitOfMeasure lookup - Start");

			var unitsOfMeasurements = new List<LookupUnitOfMeasurement>();
			// Null unless a phrase is supplied, in which case the code/description substring
			// condition becomes the whole filter.
			string filterString = null;

            if (!string.IsNullOrEmpty(searchPhrase))
                filterString = $"substringof(tolower('{searchPhrase.EscapeQueryStringValue()}'),tolower(Code)) or substringof(tolower('{searchPhrase.EscapeQueryStringValue()}'),tolower(Description))";

            try
			{
				using (var restClient = _webApi.CreateAuthRestClient(context.AsAuthOperation()))
				{
					var request = (RestRequest) RequestBuilder.CreateFor(await _hypermedia.GetUnitOfMeasureLookupLink(context.Data.ServerUrl, context.Data.ServerConnectionName));
					request.AddUrlSegment("workOrderId", workOrderId);
					if (filterString != null)
						request.AddQueryParameter("$filter", filterString);
					request.AddQueryParameter("$skip", skipCount);
					request.AddQueryParameter("$top", takeCount);

					// Times the request and mapping under the LookupUnitsOfMeasurement event.
					using (Insights.TrackWithTimer("LookupUnitsOfMeasurement"))
					{
						var unitOfMeasurementLookupDtos = await restClient.GetLookupCollection<UnitOfMeasurementLookupDto>(request);
						unitsOfMeasurements = unitOfMeasurementLookupDtos.Select(item => { return item.AsUnitOfMeasurement(); }).ToList();
						Logger.Debug("Online Lookup Service: Spare UnitOfMeasure lookup - Done");
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are recorded into results, and the empty list created at the start is
				// returned.
				context.HandleOperationException("OnlineLookupService: UnitOfMeasurementLookupAsync", ex, results);
			}
			return unitsOfMeasurements;
		}

		/// <summary>
		/// Shared by the barcode, code/serial and fuzzy asset lookups. Only the filter differs
		/// between them, while the endpoint, paging and mapping are the same.
		/// </summary>
		private async Task<List<Asset>> AssetLookupAsync(string filterString, Notification notification, IOperationContext<WorkManagerContext> context, int skipCount, int takeCount)
		{
			try
			{
				using (var restClient = _webApi.CreateAuthRestClient(context.AsAuthOperation()))
				{
					var request = (RestRequest) RequestBuilder.CreateFor(await _hypermedia.GetAssetLookupLink(context.Data.ServerUrl, context.Data.ServerConnectionName));
					// The filter is added unconditionally because every caller passes a string
					// that is built from a format, never null.
					request.AddQueryParameter("$filter", filterString);
					request.AddQueryParameter("$skip", skipCount);
					request.AddQueryParameter("$top", takeCount);

					var assetLookupDtos = await restClient.GetLookupCollection<AssetLookupDto>(request);

					var list = assetLookupDtos.Select(item =>
					                       {
												   return item.AsAsset();
											   }).ToList();
                    Logger.Debug("Online Lookup Service - Asset lookup successful");
                    // Returning inside the using disposes the client before the caller receives
                    // the list.
                    return list;


				}
			}
            catch (Exception ex)
			{
				context.HandleOperationException("OnlineLookupService: AssetLookupAsync", ex, notification);
				// Unlike the public methods, the empty result is created here, only on failure.
				return new List<Asset>();
			}
		}

        /// <summary>
        /// Common request path for component failures, with the caller supplying the filter and the
        /// name of the Insights event.
        /// </summary>
        private async Task<List<LookupFailure>> ComponentFailureLookupAsync(string filterString, string insightsEvent, Notification notification, IOperationContext<WorkManagerContext> context, int skipCount, int takeCount)
		{
			try
			{
				using (var restClient = _webApi.CreateAuthRestClient(context.AsAuthOperation()))
				{
					var request = (RestRequest) RequestBuilder.CreateFor(await _hypermedia.GetComponentFailureLookupLink(context.Data.ServerUrl, context.Data.ServerConnectionName));
					request.AddQueryParameter("$filter", filterString);
					request.AddQueryParameter("$skip", skipCount);
					request.AddQueryParameter("$top", takeCount);

					// The timer is named by the caller, so each public lookup reports under its
					// own event name.
					using (Insights.TrackWithTimer(insightsEvent))
					{
						var componentFailureLookupDtos = await restClient.GetLookupCollection<ComponentFailureLookupDto>(request);
						var list = componentFailureLookupDtos.Select(item => { return item.AsLookupFailure(); }).ToList();
						Logger.Debug("Online Lookup Service - Component Failure lookup successful");
						// Returning from inside both using blocks stops the timer and disposes the
						// client before the list is handed back.
						return list;
					}
				}
			}
			catch (Exception ex)
			{
				context.HandleOperationException("OnlineLookupService: ComponentFailureLookupAsync", ex, notification);
				// Failure yields a new empty list after the context has recorded the error in the
				// notification.
				return new List<LookupFailure>();
			}
		}

        /// <summary>
        /// Same request path as the failure helper, but it resolves the failure-type link and maps
        /// ComponentFailureTypeLookupDto rows.
        /// </summary>
        private async Task<List<LookupFailureType>> ComponentFailureTypeLookupAsync(string filterString, string insightsEvent, Notification notification, IOperationContext<WorkManagerContext> context, int skipCount, int takeCount)
		{
			try
			{
				using (var restClient = _webApi.CreateAuthRestClient(context.AsAuthOperation()))
				{
					var request = (RestRequest) RequestBuilder.CreateFor(await _hypermedia.GetComponentFailureTypeLookupLink(context.Data.ServerUrl, context.Data.ServerConnectionName));
					request.AddQueryParameter("$filter", filterString);
					request.AddQueryParameter("$skip", skipCount);
					request.AddQueryParameter("$top", takeCount);

					using (Insights.TrackWithTimer(insightsEvent))
					{
						// The page is fetched with the caller's filter and paging, then each row
						// is mapped to a LookupFailureType.
						var componentFailureTypeLookupDtos = await restClient.GetLookupCollection<ComponentFailureTypeLookupDto>(request);
						var list = componentFailureTypeLookupDtos.Select(item => { return item.AsLookupFailureType(); }).ToList();
						Logger.Debug("Online Lookup Service - Component Failure Type lookup successful");
						return list;
					}
				}
			}
			catch (Exception ex)
			{
				context.HandleOperationException("OnlineLookupService: ComponentFailureTypeLookupAsync", ex, notification);
				// An exception anywhere in the request or mapping ends here with an empty list.
				return new List<LookupFailureType>();
			}
		}

        /// <summary>
        /// Same request path, resolving the repair-type link and mapping rows to LookupRepairType.
        /// </summary>
        private async Task<List<LookupRepairType>> ComponentRepairTypeLookupAsync(string filterString, string insightsEvent, Notification notification, IOperationContext<WorkManagerContext> context, int skipCount, int takeCount)
		{
			try
			{
				using (var restClient = _webApi.CreateAuthRestClient(context.AsAuthOperation()))
				{
					var request = (RestRequest) RequestBuilder.CreateFor(await _hypermedia.GetComponentRepairTypeLookupLink(context.Data.ServerUrl, context.Data.ServerConnectionName));
					request.AddQueryParameter("$filter", filterString);
					request.AddQueryParameter("$skip", skipCount);
					request.AddQueryParameter("$top", takeCount);

					using (Insights.TrackWithTimer(insightsEvent))
					{
						var componentRepairTypeLookupDtos = await restClient.GetLookupCollection<ComponentRepairTypeLookupDto>(request);
						// Each repair-type DTO is converted to the model type returned to the
						// caller.
						var list = componentRepairTypeLookupDtos.Select(item => { return item.AsLookupRepairType(); }).ToList();
						Logger.Debug("Online Lookup Service - Component Repair Type lookup successful");
						return list;
					}
				}
			}
			catch (Exception ex)
			{
				context.HandleOperationException("OnlineLookupService: ComponentRepairTypeLookupAsync", ex, notification);
				// The error is recorded in the caller's notification and an empty list is
				// returned.
				return new List<LookupRepairType>();
			}
		}

        /// <summary>
        /// Same request path, resolving the root-cause link and mapping rows to LookupRootCause.
        /// </summary>
        private async Task<List<LookupRootCause>> ComponentRootCauseLookupAsync(string filterString, string insightsEvent, Notification notification, IOperationContext<WorkManagerContext> context, int skipCount, int takeCount)
		{
			try
			{
				using (var restClient = _webApi.CreateAuthRestClient(context.AsAuthOperation()))
				{
					var request = (RestRequest) RequestBuilder.CreateFor(await _hypermedia.GetComponentRootCauseLookupLink(context.Data.ServerUrl, context.Data.ServerConnectionName));
					request.AddQueryParameter("$filter", filterString);
					request.AddQueryParameter("$skip", skipCount);
					request.AddQueryParameter("$top", takeCount);

					using (Insights.TrackWithTimer(insightsEvent))
					{
						var componentRootCauseLookupDtos = await restClient.GetLookupCollection<ComponentRootCauseLookupDto>(request);
						// Each root-cause DTO is converted before the timer and client are
						// disposed by the enclosing using blocks.
						var list = componentRootCauseLookupDtos.Select(item => { return item.AsLookupRootCause(); }).ToList();
						Logger.Debug("Online Lookup Service - Component Root Cause lookup successful");
						return list;
					}
				}
			}
			catch (Exception ex)
			{
				context.HandleOperationException("OnlineLookupService: ComponentRootCauseLookupAsync", ex, notification);
				// The root-cause lookup reports its failure under its own method name and returns
				// an empty list.
				return new List<LookupRootCause>();
			}
		}
    }
}
