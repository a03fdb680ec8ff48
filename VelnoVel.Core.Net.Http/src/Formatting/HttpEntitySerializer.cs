/*
 * Serializes entity bodies for RestSharp: the entity builds its own wire container, which is
 * serialized to a string and encoded as UTF-8 bytes.
 */
using VelnoVel.Core.Net.Http.Hypermedia;
using RestSharp.Portable;
using System.Text;

namespace VelnoVel.Core.Net.Http.Formatting
{
    public class HttpEntitySerializer : ISerializer
    {
        #region Ctors and Dtors
        public HttpEntitySerializer()
        {
            ContentType = "application/vnd.fendezo.entity+json";
        }
        #endregion

        #region Properties

        public string ContentType { get; set; }

        #endregion

        #region Methods

        public byte[] Serialize(object obj)
        {
            var entity = obj as IHttpEntity;

            // Anything that is not an IHttpEntity, including null, yields null instead of
            // throwing.
            return entity == null ? null : Encoding.UTF8.GetBytes(entity.BuildEntityContainer().Serialize());
        }

        #endregion
    }
}
