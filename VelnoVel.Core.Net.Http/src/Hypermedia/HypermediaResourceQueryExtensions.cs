/*
 * Query helpers over parsed resources. They find a child item by property values and pick a single
 * link or action by relation, with optional relation type and method. They also turn a reference's
 * method text into an HttpMethod.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace VelnoVel.Core.Net.Http.Hypermedia
{
	public static class HypermediaResourceQueryExtensions
	{
		public static HttpMethod ToHttpMethod(this IHypermediaRef reference)
		{
			// A missing method means GET.
			return reference.Method == null
				? HttpMethod.Get
				: new HttpMethod(reference.Method);
		}

		/// <summary>
		/// Matches synedex and on Equals of the stored value, so a boxed 1L does not equal an int 1.
		/// </summary>
		public static bool Any(this IDictionary<string, object> properties, string name, object value)
		{
			return properties.Any(p => p.Key == name && Equals(p.Value, value));
		}

		public static IHypermediaResource Item(this IEnumerable<IHypermediaResource> items, string name, object value)
		{
			// More than one matching item throws; none gives null.
			return items.SingleOrDefault(i => i.Properties.Any(name, value));
		}

		public static IHypermediaResource Item(this IEnumerable<IHypermediaResource> items, IDictionary<string, object> properties)
		{
			// Unlike the other Item overload, this returns the first match; an empty criteria
			// dictionary matches the first item.
			foreach (var item in items)
				if (properties.All(property => item.Properties.Any(property.Key, property.Value)))
					return item;

			return null;
		}

		public static T Rel<T>(this IEnumerable<T> references, string relation) where T : IHypermediaRef
		{
			return references.SingleOrDefault(r => r.Relation == relation);
		}

		public static T Rel<T>(this IEnumerable<T> references, string relation, string relationType) where T : IHypermediaRef
		{
			return references.SingleOrDefault(r => r.Relation == relation && r.RelationType == relationType);
		}

		public static T Rel<T>(this IEnumerable<T> references, string relation, HttpMethod method) where T : IHypermediaRef
		{
			// A reference with no method counts as GET, and the method comparison ignores case,
			// while the relation must match exactly.
			return references.SingleOrDefault(r => r.Relation == relation && string.Equals(r.Method ?? HttpMethod.Get.Method, method.ToString(), StringComparison.OrdinalIgnoreCase));
		}

		public static T Rel<T>(this IEnumerable<T> references, string relation, RelationType relationType, HttpMethod method) where T : IHypermediaRef
		{
			// The relation type compares against the enum name ignoring case, so a stored "menu"
			// matches RelationType.Menu.
			return references.SingleOrDefault(r => r.Relation == relation && string.Equals(r.RelationType, relationType.ToString(), StringComparison.OrdinalIgnoreCase) && string.Equals(r.Method ?? HttpMethod.Get.Method, method.ToString(), StringComparison.OrdinalIgnoreCase));
		}
	}
}
