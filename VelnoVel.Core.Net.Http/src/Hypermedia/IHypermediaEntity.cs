/*
 * Declares a hypermedia wrapper around content of type T, with lists of actions and links, a
 * settable Self link, and a paged variant for dynamic records. T is covariant, so an entity with
 * derived content can be used where one with base content is expected.
 */
using System.Collections.Generic;


namespace VelnoVel.Core.Net.Http.Hypermedia
{
    #region Using Directives
    using VelnoVel.CoreXp.Http.Shared.Formatting;
    #endregion

    public interface IHypermediaEntity<out T>
    {
        #region Properties

        List<HypermediaAction> Actions
        {
            get;
        }


        T Content
        {
            get;
        }

        List<HypermediaLink> Links
        {
            get;
        }
        HypermediaLink Self
        {
            get;
            set;
        }
        #endregion
    }
}

namespace VelnoVel.CoreXp.Http.Shared.Formatting
{
    #region Using Directives
    using VelnoVel.Core.Net.Http.Hypermedia;
    #endregion

    /// <summary>
    /// A page of IDynamicRecord rows whose Content is the row sequence; Skip and Take are read-only
    /// ints giving the page position and size.
    /// </summary>
    public interface IDynamicDataPage<out T> : IHypermediaEntity<IEnumerable<T>>
        where T : IDynamicRecord
    {
        #region Properties

        int Skip
        {
            get;
        }

        int Take
        {
            get;
        }
        #endregion
    }
}
