/*
 * Filters that find the next reference for the explorer. LinkFilter matches links by relation and
 * method, MenuLinkFilter also requires the Menu relation type with GET, and ActionFilter matches
 * actions. Each looks first on the resource itself and then on its direct child items, returning
 * the match from the first child that has one.
 */
using System;
using System.Net.Http;

namespace VelnoVel.Core.Net.Http.Hypermedia
{
	/// <summary>
	/// The Link filter specifies criteria for matching link relations in hypermedia resources.
	/// </summary>
	public class LinkFilter : IHypermediaResourceFilter
	{
		#region Constructors

		public LinkFilter(string relation, HttpMethod method)
		{
			Check.ArgumentNotNullOrEmptyString(relation, "relation");

			Relation = relation;
			Method = method;
		}

		#endregion Constructors

		#region Properties

		public HttpMethod Method { get; private set; }

		public string Relation { get; private set; }

		#endregion Properties

		#region IHypermediaResourceFilter Members

		public IHypermediaRef FindResourceReference(IHypermediaResource resource)
		{
			var link = FindLinkRelation(resource);

			// Only one level of items is searched, e.g. a link on a grandchild is not found.
			if (link == null)
			{
				foreach (var item in resource.Items)
				{
					link = FindLinkRelation(item);
					if (link != null)
						break;
				}
			}

			return link;
		}

		#endregion IHypermediaResourceFilter Members

		protected virtual HypermediaLink FindLinkRelation(IHypermediaResource resource)
		{
			// Rel uses SingleOrDefault, so two links on one resource sharing relation and method
			// throw.
			return resource.Links.Rel(Relation, Method);
		}
	}

	/// <summary>
	/// The MenuLink filter specifies criteria for matching Menu link
	/// relations in hypermedia resources.
	/// </summary>
	public class MenuLinkFilter : LinkFilter
	{
		#region Constructors

		public MenuLinkFilter(string relation)
			: base(relation, HttpMethod.Get)
		{
		}

		#endregion Constructors

		protected override HypermediaLink FindLinkRelation(IHypermediaResource resource)
		{
			// A link whose type is absent never matches here, since the type must equal "Menu"
			// ignoring case.
			return resource.Links.Rel(Relation, RelationType.Menu, Method);
		}
	}
	/// <summary>
	/// The Action filter specifies criteria for matching action
	/// relations in hypermedia resources.
	/// </summary>
	public class ActionFilter : IHypermediaResourceFilter
	{
		public ActionFilter(string relation, HttpMethod method)
		{
			Check.ArgumentNotNullOrEmptyString(relation, "relation");

			Relation = relation;
			Method = method;
		}

		public IHypermediaRef FindResourceReference(IHypermediaResource resource)
		{
			var action = FindActionRelation(resource);

			if (action == null)
			{
				foreach (var item in resource.Items)
				{
					action = FindActionRelation(item);
					if (action != null)
						break;
				}
			}

			return action;
		}

		public HttpMethod Method { get; private set; }

		public string Relation { get; private set; }

		private HypermediaAction FindActionRelation(IHypermediaResource resource)
		{
			// Actions with no method count as GET, as for links.
			return resource.Actions.Rel(Relation, Method);
		}
	}
}
