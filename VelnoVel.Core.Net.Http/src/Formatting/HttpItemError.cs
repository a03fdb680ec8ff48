/*
 * Carries an error code and its description as a wire container, mapped to the JSON keys "error"
 * and "error_description".
 */
using Newtonsoft.Json;

namespace VelnoVel.Core.Net.Http.Formatting
{
	public class HttpItemError : IHttpWireContainer
	{
		#region IHttpWireContainer Members

		[JsonProperty("error")]
		public string Error { get; set; }

		[JsonProperty("error_description")]
		public string ErrorDescription { get; set; }

		#endregion IHttpWireContainer Members
	}
}
