using RestSharp.Portable;
using System.Net.Http;

namespace VelnoVel.Core.Net.Http.Formatting
{
    public class MultipartFormDataContentSerializer : ISerializer
    {
        #region Properties

        public string ContentType { get; set; }

        #endregion

        #region Methods

        public byte[] Serialize(object obj)
        {
            var entity = obj as MultipartFormDataContent;

            if (entity != null)
            {
                // The whole content type, parameters included, is copied from the content's header,
                // taken afresh on each call. Header parameters are not part of MediaType.
                ContentType = entity.Headers.ContentType.ToString();
                // .Result blocks the calling thread until the whole multipart body is buffered.
                return entity.ReadAsByteArrayAsync().Result;
            }
            return null;
        }

        #endregion
    }
}
