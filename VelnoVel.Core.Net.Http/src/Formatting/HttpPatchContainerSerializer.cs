/*
 * Serializes patch bodies for RestSharp: a Serialize call turns the HttpPatchContainer into a
 * string, which is encoded as UTF-8. RequestBuilder picks this serializer for patch content.
 */
using RestSharp.Portable;
using System.Text;

namespace VelnoVel.Core.Net.Http.Formatting
{
    public class HttpPatchContainerSerializer : ISerializer
    {
        #region Ctors and Dtors
        public HttpPatchContainerSerializer()
        {
            ContentType = "application/vnd.fendezo.patch+json";
        }
        #endregion

        #region Properties

        public string ContentType { get; set; }

        #endregion

        #region Methods

        public byte[] Serialize(object obj)
        {
            var entity = obj as HttpPatchContainer;

            // Any other object, or null, gives null.
            return entity == null ? null : Encoding.UTF8.GetBytes(entity.Serialize());
        }

        #endregion
    }
}
