using System.Collections.Generic;
using System.Text;
using RestSharp.Portable;

namespace VelnoVel.Core.Net.Http.Formatting
{
    /// <summary>
    /// Represents a serializer for the wire-protocol content-type of application/vnd.fendezo.entitycollection+json.
    /// </summary>
    public class HttpEntityCollectionSerializer : ISerializer
    {
        /// <summary>
        /// Initializes a new instance of the HttpEntityCollectionSerializer class.
        /// </summary>
        public HttpEntityCollectionSerializer()
        {
            this.ContentType = "application/vnd.fendezo.entitycollection+json";
        }

        /// <summary>
        /// Gets or sets the content-type which this serializer will use.
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// Serializes the object into the content-type specified.
        /// </summary>
        /// <param name="obj">The object to serialize.</param>
        /// <returns>The serialized object as a UTF-8 byte array.</returns>
        public byte[] Serialize(object obj)
        {
            // Only entity sequences are serialized; any other object yields null.
            object entityContainer = obj as IEnumerable<IHttpEntity>;
            if (entityContainer != null)
            {
                // Each entity is wrapped in a container and the list becomes a collection with no
                // links, then JSON encoded as UTF-8.
                return Encoding.UTF8.GetBytes(((IEnumerable<IHttpEntity>)entityContainer).BuildEntityContainers().CreateEntityCollectionContainer().Serialize());
            }

            return default(byte[]);
        }
    }
}
