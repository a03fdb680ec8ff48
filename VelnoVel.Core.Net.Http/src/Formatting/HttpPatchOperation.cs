/*
 * Models a single patch step, written as the JSON keys op, path and value. The constructor sets
 * all three, and the public setters allow later changes.
 */
using Newtonsoft.Json;

namespace VelnoVel.Core.Net.Http.Formatting
{
    public class HttpPatchOperation
    {
        #region Ctors and Dtors
        public HttpPatchOperation(OperationType operation, string path, object value)
        {
            Operation = operation;
            Path = path;
            Value = value;
        }
        #endregion

        #region Properties

        [JsonProperty("op")]
        public OperationType Operation { get; set; }

        [JsonProperty("path")]
        public string Path { get; set; }

        /// <summary>
        /// Typed as object, so any value, null included, can be supplied, and it is written by its
        /// runtime type.
        /// </summary>
        [JsonProperty("value")]
        public object Value { get; set; }

        #endregion

        #region Methods

        #endregion
    }
}
