/*
 * Serializable hypermedia link holding an href, an HTTP method, a relation and an optional
 * relation type. Serialization writes them in that order and leaves out any that are null, which
 * HypermediaAction does not do.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;

namespace VelnoVel.Core.Net.Http.Hypermedia
{
	public class HypermediaLink : IHypermediaRef
	{
		#region Constructors

		public HypermediaLink()
		{
		}

		public HypermediaLink(string href, string relation, HttpMethod method)
		{
			Href = href;
			Relation = relation;
			// The method's name is stored as text, e.g. "GET"; passing a null method throws.
			Method = method.ToString();
		}

		public HypermediaLink(Uri uri, string relation, HttpMethod method)
		{
			// With a null Uri, Href stays null and is then left out of the JSON.
			if (uri != null)
				Href = uri.ToString();
			Relation = relation;
			Method = method.ToString();
		}

		public HypermediaLink(string href, string relation, HttpMethod method, RelationType? relationType)
			: this(href, relation, method)
		{
			if (relationType.HasValue)
				RelationType = relationType.ToString();
		}

		public HypermediaLink(Uri uri, string relation, HttpMethod method, RelationType? relationType)
			: this(uri, relation, method)
		{
			if (relationType.HasValue)
				RelationType = relationType.ToString();
		}

		#endregion Constructors

		#region Properties

		[JsonProperty("href", NullValueHandling = NullValueHandling.Ignore, Order = 1)]
		public string Href { get; private set; }

		[JsonProperty("method", NullValueHandling = NullValueHandling.Ignore, Order = 2)]
		public string Method { get; private set; }

		[JsonProperty("rel", NullValueHandling = NullValueHandling.Ignore, Order = 3)]
		public string Relation { get; private set; }

		[JsonProperty("type", NullValueHandling = NullValueHandling.Ignore, Order = 4)]
		public string RelationType { get; private set; }

		#endregion Properties
	}
}
