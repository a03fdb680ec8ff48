/*
 * Wraps fixed content of any type with empty, replaceable lists of actions and links plus an
 * optional self link; Content cannot change after construction.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace VelnoVel.Core.Net.Http.Hypermedia
{
	public class HypermediaEntity<T> : IHypermediaEntity<T>
	{
		public HypermediaEntity(T content)
		{
			Content = content;

			Actions = new List<HypermediaAction>();

			Links = new List<HypermediaLink>();
		}

		#region Properties

		public List<HypermediaAction> Actions { get; set; }

		public T Content { get; }

		public List<HypermediaLink> Links { get; set; }

		public HypermediaLink Self { get; set; }

		#endregion Properties
	}
}
