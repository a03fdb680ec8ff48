/*
 * Walks a hypermedia API from its "api/" entry point. Discover wraps a REST client, Explore queues
 * filters in order, and Go fetches the root resource. Go then asks each filter in turn for a
 * reference on the current resource and fetches that reference's href. Fetched resources are
 * parsed from JSON and, when a cache is passed, stored by absolute URL. Go disposes the REST
 * client when it finishes.
 */
using VelnoVel.CoreXp.Http;
using RestSharp.Portable;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace VelnoVel.Core.Net.Http.Hypermedia
{
	public class HypermediaResourceExplorer : IHypermediaResourceExplorer
	{
		#region Constructors

		private HypermediaResourceExplorer(IRestClient restClient, IHypermediaResourceParser parser)
		{
			_restClient = restClient;
			_parser = parser;
			_filters = new List<IHypermediaResourceFilter>();
		}

		#endregion Constructors

		#region Public Interface

		public IHypermediaResourceExplorer Explore(IHypermediaResourceFilter filter)
		{
			_filters.Add(filter);

			return this;
		}

		public async Task<IHypermediaResource> Go(IHypermediaResourceCache cache = null)
		{
			using (_restClient)
			{
				_restClient.AddFendezoContentTypes();

				var resource = await GetResourceAsync(_restClient, "api/", cache);
				foreach (var filter in _filters)
				{
					// A failed fetch yields null, which ends the walk with null; a filter that
					// finds no reference leaves the current resource in place for the next filter.
					if (resource == null)
						return null;

					var link = filter.FindResourceReference(resource);
					if (link != null)
						resource = await GetResourceAsync(_restClient, link.Href, cache);
				}

				return resource;
			}
		}

		public static HypermediaResourceExplorer Discover(IRestClient restClient)
		{
			return new HypermediaResourceExplorer(restClient, new HypermediaResourceParser());
		}
		#endregion Public Interface

		private async Task<IHypermediaResource> GetResourceAsync(IRestClient restClient, string href, IHypermediaResourceCache cache = null)
		{
			var absoluteHref = GetAbsoluteHref(href);

			IHypermediaResource resource = null;

			if (cache != null && cache.TryGetResource(absoluteHref, out resource))
			{
				return await Task.FromResult(resource);
			}

			var request = new RestRequest(href, HttpMethod.Get.ToMethod());
			var response = await restClient.Execute(request);

			if (response.IsSuccess)
			{
				// Only a success response is parsed; otherwise null is returned and nothing is
				// cached.
				using (var stream = new MemoryStream(response.RawBytes))
				{
					stream.Position = 0;
					var json = new StreamReader(stream).ReadToEnd();

					resource = _parser.ParseResource(json);
					cache?.AddResource(absoluteHref, resource);
				}
			}

			return resource;
		}

		private string GetAbsoluteHref(string href)
		{
			if (_restClient.BaseUrl.AbsoluteUri.EndsWith("/", StringComparison.OrdinalIgnoreCase))
				return _restClient.BaseUrl.AbsoluteUri + href;
			else
				return _restClient.BaseUrl.AbsoluteUri + "/" + href;
		}

		#region Private Members

		private readonly List<IHypermediaResourceFilter> _filters;
		private readonly IHypermediaResourceParser _parser;
		private readonly IRestClient _restClient;

		#endregion Private Members
	}
}
