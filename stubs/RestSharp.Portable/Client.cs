// Stand-in for RestSharp.Portable: IRestClient, IRestResponse and the default-parameter extensions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace RestSharp.Portable
{
    public interface IRestClient : IDisposable
    {
        Uri BaseUrl { get; set; }

        /// <summary>
        /// Parameters sent with every request (e.g. an Accept header); a request's own parameter of
        /// the same name and type wins.
        /// </summary>
        IList<Parameter> DefaultParameters { get; }

        /// <summary>
        /// Sends the request. A reply of any status is returned (see IsSuccess); only a failed
        /// transport throws.
        /// </summary>
        Task<IRestResponse> Execute(IRestRequest request);
    }

    public interface IRestResponse
    {
        HttpStatusCode StatusCode { get; }

        string StatusDescription { get; }

        bool IsSuccess { get; }

        byte[] RawBytes { get; }

        /// <summary>
        /// The body as text, decoded with the reply's charset (UTF-8 when it names none).
        /// </summary>
        string Content { get; }

        /// <summary>
        /// The media type of the body, without parameters such as charset.
        /// </summary>
        string ContentType { get; }

        IHttpHeaders Headers { get; }
    }

    public static class RestClientExtensions
    {
        public static IRestClient AddDefaultParameter(this IRestClient client, string name, object value, ParameterType type = ParameterType.GetOrPost)
        {
            client.DefaultParameters.Add(new Parameter { Name = name, Value = value, Type = type });
            return client;
        }

        /// <summary>
        /// Removes every default parameter of that name.
        /// </summary>
        public static IRestClient RemoveDefaultParameter(this IRestClient client, string name)
        {
            foreach (var parameter in client.DefaultParameters.Where(p => p.Name == name).ToList())
                client.DefaultParameters.Remove(parameter);
            return client;
        }
    }
}
