/*
 * Adds an integer Version to the base HTTP entity contract; IHttpIdentityEntity builds on it to
 * add an Id.
 */
namespace VelnoVel.Core.Net.Http.Formatting
{
    #region Using Directives
    
    #endregion

    public interface IHttpVersionEntity : IHttpEntity
    {
        #region Properties

        int Version
        {
            get;
            set;
        }
        #endregion
    }
}
