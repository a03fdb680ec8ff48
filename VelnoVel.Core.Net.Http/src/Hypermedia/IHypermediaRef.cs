/*
 * Describes a reference to a hypermedia target through four read-only strings: the Href address,
 * the HTTP Method, the Relation and its RelationType.
 */
using System.Net.Http;


namespace VelnoVel.Core.Net.Http.Hypermedia
{
    #region Using Directives
    
    #endregion

    public interface IHypermediaRef
    {
        #region Properties

        string Href
        {
            get;
        }

        string Method
        {
            get;
        }

        string Relation
        {
            get;
        }

        string RelationType
        {
            get;
        }
        #endregion
    }
}
