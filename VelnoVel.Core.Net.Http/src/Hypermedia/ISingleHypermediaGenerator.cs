/*
 * Counterpart to the collection generator: Generate works on one SingleHypermediaEntity and takes
 * a collectionItem flag alongside the type and request.
 */
using System;
using System.Net.Http;


namespace VelnoVel.Core.Net.Http.Hypermedia
{
    #region Using Directives

    using VelnoVel.CoreXp.Http.Shared.Formatting;
    #endregion

    public interface ISingleHypermediaGenerator : IHypermediaGenerator
    {
        #region Methods

        void Generate(Type type, HttpRequestMessage request, SingleHypermediaEntity entity, bool collectionItem);
        #endregion
    }
}
