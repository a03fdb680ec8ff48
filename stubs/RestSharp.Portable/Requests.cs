// Stand-in for RestSharp.Portable: request model (Method, ParameterType, Parameter, ISerializer, IRestRequest, RestRequest) and its extensions.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace RestSharp.Portable
{
    public enum Method
    {
        GET,
        POST,
        PUT,
        DELETE,
        HEAD,
        OPTIONS,
        PATCH,
        MERGE
    }

    /// <summary>
    /// Where a parameter goes: GetOrPost is a query value for requests without a body and a form
    /// field otherwise.
    /// </summary>
    public enum ParameterType
    {
        GetOrPost,
        UrlSegment,
        HttpHeader,
        QueryString,
        RequestBody
    }

    public class Parameter
    {
        public string Name { get; set; }

        public object Value { get; set; }

        public ParameterType Type { get; set; }
    }

    /// <summary>
    /// Turns a request body into bytes sent with ContentType (read after Serialize).
    /// </summary>
    public interface ISerializer
    {
        string ContentType { get; set; }

        byte[] Serialize(object obj);
    }

    public interface IRestRequest
    {
        Method Method { get; set; }

        string Resource { get; set; }

        IList<Parameter> Parameters { get; }

        /// <summary>
        /// Serializer of the body; null means JSON.
        /// </summary>
        ISerializer Serializer { get; set; }
    }

    public class RestRequest : IRestRequest
    {
        public RestRequest() : this(null, Method.GET)
        {
        }

        public RestRequest(Method method) : this(null, method)
        {
        }

        public RestRequest(string resource) : this(resource, Method.GET)
        {
        }

        public RestRequest(string resource, Method method)
        {
            Resource = resource;
            Method = method;
        }

        public Method Method { get; set; }

        public string Resource { get; set; }

        public IList<Parameter> Parameters { get; } = new List<Parameter>();

        public ISerializer Serializer { get; set; }
    }

    public static class RestRequestExtensions
    {
        public static IRestRequest AddParameter(this IRestRequest request, string name, object value, ParameterType type = ParameterType.GetOrPost)
        {
            request.Parameters.Add(new Parameter { Name = name, Value = value, Type = type });
            return request;
        }

        public static IRestRequest AddHeader(this IRestRequest request, string name, object value)
        {
            return request.AddParameter(name, value, ParameterType.HttpHeader);
        }

        /// <summary>
        /// Fills the "{name}" placeholder of the resource (escaped) when the request is executed.
        /// </summary>
        public static IRestRequest AddUrlSegment(this IRestRequest request, string name, object value)
        {
            return request.AddParameter(name, value, ParameterType.UrlSegment);
        }

        public static IRestRequest AddQueryParameter(this IRestRequest request, string name, object value)
        {
            return request.AddParameter(name, value, ParameterType.QueryString);
        }

        /// <summary>
        /// Sets the body; it is serialized with the request's Serializer when the request is executed.
        /// </summary>
        public static IRestRequest AddBody(this IRestRequest request, object body)
        {
            var existing = request.Parameters.Where(p => p.Type == ParameterType.RequestBody).ToList();
            foreach (var parameter in existing)
                request.Parameters.Remove(parameter);
            return request.AddParameter(null, body, ParameterType.RequestBody);
        }
    }

    internal sealed class JsonBodySerializer : ISerializer
    {
        public string ContentType { get; set; } = "application/json";

        public byte[] Serialize(object obj)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(obj));
        }
    }
}
