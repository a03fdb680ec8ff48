/*
 * Defines an HTTP entity whose fields are read and written by string key through an object
 * indexer, with GetDynamicMemberNames listing the available keys.
 */
using System.Collections.Generic;
using System.Dynamic;

namespace VelnoVel.CoreXp.Http.Shared.Formatting
{
    #region Using Directives

    using System.Dynamic;
    using VelnoVel.Core.Net.Http.Formatting;
    #endregion

    public interface IDynamicRecord : IHttpEntity
    {
        #region Indexers

        object this[string key]
        {
            get;
            set;
        }
        #endregion

        #region Methods

        IEnumerable<string> GetDynamicMemberNames();
        #endregion
    }
}
