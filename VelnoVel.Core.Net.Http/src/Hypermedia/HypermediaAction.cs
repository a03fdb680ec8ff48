/*
 * Serializable hypermedia action made of an href, an HTTP method, a relation, an optional relation
 * type and an optional input template, written with the JSON keys href, method, rel, type and
 * template.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;

namespace VelnoVel.Core.Net.Http.Hypermedia
{
	public class HypermediaAction : IHypermediaRef
	{
		#region Constructors

		public HypermediaAction()
		{
		}

		public HypermediaAction(string href, string relation, HttpMethod method)
		{
			Href = href;
			Relation = relation;
			// HttpMethod.ToString gives the method name, e.g. "POST"; a null method throws here.
			Method = method.ToString();
		}

		public HypermediaAction(string href, string relation, HttpMethod method, RelationType? relationType)
			: this(href, relation, method)
		{
			if (relationType.HasValue)
				RelationType = relationType.ToString();
		}

		public HypermediaAction(Uri uri, string relation, HttpMethod method)
		{
			// A null Uri leaves Href null instead of throwing.
			if (uri != null)
				Href = uri.ToString();
			Relation = relation;
			Method = method.ToString();
		}

		public HypermediaAction(Uri uri, string relation, HttpMethod method, RelationType? relationType)
			: this(uri, relation, method)
		{
			if (relationType.HasValue)
				RelationType = relationType.ToString();
		}

		#endregion Constructors

		#region Properties

		[JsonProperty("href")]
		public string Href { get; private set; }

		[JsonProperty("method")]
		public string Method { get; private set; }

		[JsonProperty("rel")]
		public string Relation { get; private set; }

		[JsonProperty("type")]
		public string RelationType { get; private set; }

		[JsonProperty("template")]
		public HypermediaActionTemplate Template { get; set; }

		#endregion Properties
	}
}
