/*
 * Defines a hypermedia generator for collections: Generate takes the element type, the incoming
 * HttpRequestMessage and a CollectionHypermediaEntity, and returns nothing.
 */
using System;
using System.Net.Http;


namespace VelnoVel.Core.Net.Http.Hypermedia
{
    #region Using Directives

    using System.Net.Http;
    using VelnoVel.CoreXp.Http.Shared.Formatting;
    #endregion

    public interface ICollectionHypermediaGenerator : IHypermediaGenerator
    {
        #region Methods

        void Generate(Type type, HttpRequestMessage request, CollectionHypermediaEntity entities);
        #endregion
    }
}
