/*
 * Reads a received sync batch container. Its properties read straight through to the container on
 * every access. The extract methods filter the container's changes by mapped type name and by
 * whether the change character equals the character value of the Delete change type.
 */
using System.Collections.Generic;

using VelnoVel.Core.Net.Http.Hypermedia;
using System.Linq;

namespace VelnoVel.Core.Net.Http.Formatting
{
    public class SyncBatch
    {
        public const string DeleteSyncProfileBatchActionRelation = "DeleteSyncProfileBatch";

        #region Ctors and Dtors

        public SyncBatch(HttpSyncEntityBatchContainer container)
        {
            // A null container is rejected here, so later property reads can rely on _container.
            Check.ArgumentNotNull(container, nameof(container));

            _container = container;
        }
        #endregion

        #region Properties

        public IHypermediaRef ConfirmBatchUrl
        {
            get
            {
                return ResolveConfirmBatchUrl();
            }
        }

        public IList<long> ListTypes
        {
            get
            {
                return ResolveListTypes();
            }
        }

        public List<HttpSyncEntityBatchChangeContainer> SyncChangesCollection
        {
            get
            {
                return _container.Changes;
            }
        }

        public int BatchSize
        {
            get
            {
                return _container.BatchSize;
            }
        }

        #endregion

        #region Methods

        public IList<long> ExtractDeletes(string mappedType)
        {
            // Returns the ids of the delete changes for one type. Id.Value throws
            // InvalidOperationException for a matching change whose id is null.
            return SyncChangesCollection.Where(changeContainer => changeContainer.ChangeType == HttpSyncEntityChangeType.Delete.GetEnumEntityValue<char>() &&
                                                                       changeContainer.Type == mappedType).Select(changeContainer => changeContainer.Id.Value).ToList();
        }

        public IList<T> ExtractUpdates<T>(string mappedType) where T : IHttpEntity
        {
            // Takes every non-delete change of the type, whatever other change character it
            // carries, and converts each with Extract<T>. Results keep the order of the changes.
            return SyncChangesCollection.Where(changeContainer => (changeContainer.Type == mappedType && changeContainer.ChangeType != HttpSyncEntityChangeType.Delete.GetEnumEntityValue<char>()))
                                                .Select(changeContainer => changeContainer.Extract<T>()).ToList();
        }

        private IList<long> ResolveListTypes()
        {
            return new List<long>();
        }

        private IHypermediaRef ResolveConfirmBatchUrl()
        {
            // An empty batch gives null. Otherwise the action with relation DeleteSyncProfileBatch
            // is returned, recomputed on each read.
            return _container.Changes.Count > 0 ? _container.Actions.Rel(DeleteSyncProfileBatchActionRelation) : null;
        }
        #endregion

        private readonly HttpSyncEntityBatchContainer _container;
    }
}
