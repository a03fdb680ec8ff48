/*
 * In-memory hypermedia resource as filled by the parser: a class name, nested child resources,
 * links, actions and a name-to-value property bag.
 */
using System.Collections.Generic;

namespace VelnoVel.Core.Net.Http.Hypermedia
{
	public class HypermediaResource : IHypermediaResource
	{
		#region Constructors

		/// <summary>
		/// All collections start empty and have private setters, so callers add to them but never
		/// replace them, and none is null.
		/// </summary>
		public HypermediaResource()
		{
			Actions = new List<HypermediaAction>();

			Links = new List<HypermediaLink>();

			Items = new List<IHypermediaResource>();

			Properties = new Dictionary<string, object>();
		}

		#endregion Constructors

		#region Properties

		public List<HypermediaAction> Actions { get; private set; }

		#endregion Properties

		#region IHypermediaResource Members

		public string Class { get; set; }

		public List<IHypermediaResource> Items { get; private set; }

		public List<HypermediaLink> Links { get; private set; }

		public IDictionary<string, object> Properties { get; private set; }

		#endregion IHypermediaResource Members
	}
}
