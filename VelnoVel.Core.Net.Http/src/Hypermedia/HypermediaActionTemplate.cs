/*
 * Describes the input shape of a hypermedia action as a type name plus one field per property
 * name. The fields are either given directly or built by reflecting over a type.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VelnoVel.Core.Net.Http.Hypermedia
{
	public class HypermediaActionTemplate
	{
		#region Constructors

		public HypermediaActionTemplate()
		{

		}

		public HypermediaActionTemplate(string className, List<HypermediaActionTemplateField> fields)
		{
			Class = className;
			Fields = fields;
		}

		public HypermediaActionTemplate(Type type)
		{
			Class = type.Name;
			BuildHypermediaActionFields(type);
		}

		#endregion Constructors

		[JsonProperty("type")]
		public string Class { get; set; }

		[JsonProperty("fields")]
		public List<HypermediaActionTemplateField> Fields { get; set; }

		private void BuildHypermediaActionFields(Type type)
		{
			// Only public instance properties become fields, and each field carries just the
			// property's name.
			var properties = ReflectionTools.GetProperties(type, ReflectionFlags.Instance | ReflectionFlags.Public);

			Fields = properties
				.Select(p => new HypermediaActionTemplateField(p.Name))
				.ToList();
		}
	}
}
