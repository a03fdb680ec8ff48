/*
 * Selects a reference out of a given resource and returns it as an IHypermediaRef.
 */
namespace VelnoVel.Core.Net.Http.Hypermedia
{
    #region Using Directives
    
    #endregion

    public interface IHypermediaResourceFilter
    {
        #region Methods

        IHypermediaRef FindResourceReference(IHypermediaResource resource);
        #endregion
    }
}
