/*
 * Models a hypermedia resource as a tree: each resource holds nested Items of the same interface,
 * its own Actions and Links, a settable Class string, and a string-keyed Properties dictionary.
 */
namespace VelnoVel.Core.Net.Http.Hypermedia
{
    #region Using Directives
    using System.Collections.Generic;
    #endregion


    public interface IHypermediaResource
    {
        #region Properties

        System.Collections.Generic.List<HypermediaAction> Actions
        {
            get;
        }

        string Class
        {
            get;
            set;
        }

        System.Collections.Generic.List<IHypermediaResource> Items
        {
            get;
        }

        System.Collections.Generic.List<HypermediaLink> Links
        {
            get;
        }

        /// <summary>
        /// Values are typed as object, so callers must cast them after lookup.
        /// </summary>
        System.Collections.Generic.IDictionary<string, object> Properties
        {
            get;
        }
        #endregion
    }
}
