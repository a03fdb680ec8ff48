/*
 * Provides typed wrappers over HypermediaEntity that add no members and differ only in the content
 * type they pass to the base. SingleHypermediaEntity holds one IHttpEntity, and
 * CollectionHypermediaEntity holds a sequence of those singles. The dynamic, lookup, browse and
 * menu collections derive from the collection form, while the menu and sync batch entities derive
 * from the single form.
 */
using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.Core.Net.Http.Hypermedia;
using System.Collections.Generic;

namespace VelnoVel.CoreXp.Http.Shared.Formatting
{
    public class SingleHypermediaEntity : HypermediaEntity<IHttpEntity>
    {
        #region Ctors and Dtors

        public SingleHypermediaEntity(IHttpEntity content) : base(content)
        {
        }

        #endregion
    }

    public class CollectionHypermediaEntity : HypermediaEntity<IEnumerable<SingleHypermediaEntity>>
    {
        #region Ctors and Dtors

        public CollectionHypermediaEntity(IEnumerable<SingleHypermediaEntity> content) : base(content)
        {
        }

        #endregion
    }

    public class LookupDataHypermediaEntity : DynamicDataHypermediaEntity
    {
        #region Ctors and Dtors

        /// <summary>
        /// Derives from DynamicDataHypermediaEntity, which is declared further down. C# allows a
        /// base class to appear after its subclasses in a file.
        /// </summary>
        public LookupDataHypermediaEntity(IEnumerable<SingleHypermediaEntity> content) : base(content)
        {
        }

        #endregion
    }

    public class BrowseDataHypermediaEntity : DynamicDataHypermediaEntity
    {
        #region Ctors and Dtors

        public BrowseDataHypermediaEntity(IEnumerable<SingleHypermediaEntity> content) : base(content)
        {
        }

        #endregion
    }

    public class DynamicDataHypermediaEntity : CollectionHypermediaEntity
    {
        #region Ctors and Dtors

        public DynamicDataHypermediaEntity(IEnumerable<SingleHypermediaEntity> content) : base(content)
        {
        }

        #endregion

    }
    public class MenuCollectionHypermediaEntity : CollectionHypermediaEntity
    {
        #region Ctors and Dtors

        public MenuCollectionHypermediaEntity(IEnumerable<SingleHypermediaEntity> content) : base(content)
        {
        }

        #endregion
    }
    public class MenuHypermediaEntity : SingleHypermediaEntity
    {
        #region Ctors and Dtors

        /// <summary>
        /// Narrows the accepted content to IHttpMenuEntity, which is passed up as an IHttpEntity.
        /// </summary>
        public MenuHypermediaEntity(IHttpMenuEntity content) : base(content)
        {
        }

        #endregion

    }

    public class SyncBatchHypermediaEntity : SingleHypermediaEntity
    {
        #region Ctors and Dtors

        /// <summary>
        /// Accepts any IHttpEntity, unlike MenuHypermediaEntity.
        /// </summary>
        public SyncBatchHypermediaEntity(IHttpEntity content) : base(content)
        {
        }

        #endregion
    }
}
