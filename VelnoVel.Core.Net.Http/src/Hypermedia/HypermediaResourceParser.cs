/*
 * Turns a JSON document into a tree of HypermediaResource objects. Array values under items, links
 * and actions become child resources, links and actions. An object under properties fills the
 * property bag, and a scalar under class sets the class name. Unknown keys are ignored, while a
 * scalar where items, links, actions or properties belong throws FormatException.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace VelnoVel.Core.Net.Http.Hypermedia
{
	public class HypermediaResourceParser : IHypermediaResourceParser
	{
		#region Constants

		private const string ActionsTag = "actions";
		private const string ItemsTag = "items";
		private const string LinksTag = "links";
		private const string PropertiesTag = "properties";
		private const string ClassTag = "class";
		#endregion Constants

		#region Public Interface

		public IHypermediaResource ParseResource(string json)
		{
			// Null or empty input is rejected before parsing; JObject.Parse throws if the root is
			// not a JSON object.
			Check.ArgumentNotNullOrEmptyString(json, "json");

			return ParseResourceObject(JObject.Parse(json));
		}

		#endregion Public Interface

		#region Private Members

		private static HypermediaAction ParseActions(JObject outer)
		{
			return outer.ToObject<HypermediaAction>();
		}

		private static HypermediaLink ParseLinks(JObject outer)
		{
			return outer.ToObject<HypermediaLink>();
		}

		private static void ParseResourceObject(JObject outer, IHypermediaResource resource)
		{
			// Parse Links, Items and Properties
			foreach (var jsonProperty in outer.Properties())
			{
				var propertyName = jsonProperty.Name;
				if (jsonProperty.Value.Type == JTokenType.Array)
				{
					switch (propertyName)
					{
						case ItemsTag:
							// Each item is parsed recursively; array elements that are not objects
							// are skipped by Children<JObject>.
							resource.Items.AddRange(jsonProperty.Value.Children<JObject>()
								.Select(child => ParseResourceObject(child)));
							break;
						case LinksTag:
							resource.Links.AddRange(jsonProperty.Value.Children<JObject>()
								.Select(child => ParseLinks(child)));
							break;
						case ActionsTag:
							resource.Actions.AddRange(jsonProperty.Value.Children<JObject>()
								.Select(child => ParseActions(child)));
							break;
					}
				}
				else if (jsonProperty.Value.Type == JTokenType.Object)
				{
					var jsonValue = (JObject)jsonProperty.Value;
					switch (propertyName)
					{
						case PropertiesTag:
							foreach (var childProperty in jsonValue.Children<JProperty>())
								resource.Properties.Add(childProperty.Name, ((JValue)childProperty.Value).Value);
							break;
					}
				}
				else
				{
					var jsonValue = jsonProperty.Value.ToString();
					switch (propertyName)
					{
						case ClassTag:
							resource.Class = jsonValue;
							break;
						case LinksTag:
							throw new FormatException("Invalid value for links: " + jsonValue);
						case ItemsTag:
							throw new FormatException("Invalid value for items: " + jsonValue);
						case ActionsTag:
							throw new FormatException("Invalid value for actions: " + jsonValue);
						case PropertiesTag:
							throw new FormatException("Invalid value for properties: " + jsonValue);
					}
				}
			}
		}

		private static IHypermediaResource ParseResourceObject(JObject outer)
		{
			var resource = new HypermediaResource();
			ParseResourceObject(outer, resource);

			return resource;
		}
		#endregion Private Members
	}
}
