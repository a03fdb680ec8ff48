/*
 * Bridges System.Net.Http methods to RestSharp methods. It also sets a REST client's default
 * Accept header to a fixed list of vendor JSON media types, placed after any Accept value already
 * there.
 */
using RestSharp.Portable;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace VelnoVel.Core.Net.Http
{
	public static class HttpMethodExtensions
	{
		public static HttpMethod Patch = new HttpMethod("PATCH");

		/// <summary>
		/// The RestSharp method of the same name; a null method is GET.
		/// </summary>
		public static Method ToMethod(this HttpMethod method)
		{
			// Parses the method name ignoring case, so "Get" and "GET" give the same member; a
			// name with no matching enum member makes Enum.Parse throw.
			return method == null ? Method.GET : (Method)System.Enum.Parse(typeof(Method), method.Method, true);
		}

		public static void AddFendezoContentTypes(
			this IRestClient restClient)
		{
			var existingAcceptParam = restClient
				.DefaultParameters
				.SingleOrDefault(p => p.Name == "Accept");

			StringBuilder sb = new StringBuilder();
			if (existingAcceptParam != null)
			{
				sb.Append(existingAcceptParam.Value.ToString()).Append(", ");
			}

			sb.Append("application/vnd.fendezo.entity+json, ");
			sb.Append("application/vnd.fendezo.entitycollection+json, ");
			sb.Append("application/vnd.fendezo.menu+json, ");
			sb.Append("application/vnd.fendezo.notification+json, ");
			sb.Append("application/vnd.fendezo.syncentitybatch+json");

			var acceptTypes = sb.ToString();

			// Removing first keeps a single Accept default; SingleOrDefault above would throw if
			// two existed.
			restClient.RemoveDefaultParameter("Accept");
			restClient.AddDefaultParameter("Accept", acceptTypes, ParameterType.HttpHeader);
		}
	}
}
