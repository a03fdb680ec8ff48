using Newtonsoft.Json;

namespace VelnoVel.Core.Net.Http.Hypermedia
{
	/// <summary>
	/// One field a client may send with an action.
	/// </summary>
	public class HypermediaActionTemplateField
	{
		public HypermediaActionTemplateField()
		{
		}

		public HypermediaActionTemplateField(string name)
		{
			Name = name;
		}

		[JsonProperty("name")]
		public string Name { get; set; }
	}
}
