/*
 * Builds navigation fluently: Explore takes a filter and returns an explorer for further chaining,
 * and Go resolves asynchronously to a resource, with its cache defaulting to null.
 */
namespace VelnoVel.Core.Net.Http.Hypermedia
{
    #region Using Directives
    using System.Net.Http;
    using System.Threading.Tasks;
    #endregion

    public interface IHypermediaResourceExplorer
    {
        #region Methods

        IHypermediaResourceExplorer Explore(IHypermediaResourceFilter filter);

        Task<IHypermediaResource> Go(IHypermediaResourceCache cache = null);
        #endregion
    }
}
