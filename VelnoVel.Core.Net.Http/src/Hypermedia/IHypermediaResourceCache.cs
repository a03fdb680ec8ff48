/*
 * Stores hypermedia resources keyed by href string; TryGetResource follows the try pattern,
 * returning false when nothing is stored.
 */
namespace VelnoVel.Core.Net.Http.Hypermedia
{
    #region Using Directives
    
    #endregion

    public interface IHypermediaResourceCache
    {
        #region Methods

        void AddResource(string href, IHypermediaResource resource);

        bool TryGetResource(string href, out IHypermediaResource resource);
        #endregion
    }
}
