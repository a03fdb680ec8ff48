using System;
using System.Collections.Generic;

namespace VelnoVel.Core.Net.Http.Formatting
{
    public class HttpSyncEntityBatch : IHttpSyncEntityBatch
    {
        public HttpSyncEntityBatch()
        {
            // SyncEntities starts as an empty list, so enumerating it before assignment yields
            // nothing instead of throwing.
            SyncEntities = new List<HttpSyncEntity>();
        }

        #region Implementation of IHttpSyncEntityBatch
        public long? Id { get; set; }

        public Guid ProfileId { get; set; }

        /// <summary>
        /// Gets or sets the sync entities batch with the corresponding changesets.
        /// </summary>
        /// <value>
        /// The sync entities.
        /// </value>
        public IEnumerable<HttpSyncEntity> SyncEntities { get; set; }
        #endregion
    }
}
