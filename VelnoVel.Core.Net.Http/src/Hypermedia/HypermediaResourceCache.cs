/*
 * Thread-safe map from absolute href to parsed resource, used by the explorer to skip repeat
 * requests.
 */
using System.Collections.Concurrent;

namespace VelnoVel.Core.Net.Http.Hypermedia
{
	public class HypermediaResourceCache : IHypermediaResourceCache
	{
		#region IHypermediaResourceCache Members

		private readonly ConcurrentDictionary<string, IHypermediaResource> _cache = new ConcurrentDictionary<string, IHypermediaResource>();

		public void AddResource(string href, IHypermediaResource resource)
		{
			// The indexer overwrites, so adding an href twice keeps the newer resource.
			_cache[href] = resource;
		}

		public bool TryGetResource(string href, out IHypermediaResource resource)
		{
			return _cache.TryGetValue(href, out resource);
		}

		#endregion IHypermediaResourceCache Members
	}
}
