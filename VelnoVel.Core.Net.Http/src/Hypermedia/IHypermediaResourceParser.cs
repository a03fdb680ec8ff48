/*
 * Converts a JSON string into an IHypermediaResource through ParseResource.
 */
namespace VelnoVel.Core.Net.Http.Hypermedia
{
    #region Using Directives
    
    #endregion

    public interface IHypermediaResourceParser
    {
        #region Methods

        IHypermediaResource ParseResource(string json);
        #endregion
    }
}
