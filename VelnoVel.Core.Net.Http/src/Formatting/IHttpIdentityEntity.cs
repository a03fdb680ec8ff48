/*
 * Extends the versioned HTTP entity contract with a nullable long Id, so implementers carry both
 * Id and Version.
 */
namespace VelnoVel.Core.Net.Http.Formatting
{
    #region Using Directives

    #endregion

    public interface IHttpIdentityEntity : IHttpVersionEntity
    {
        #region Properties

        long? Id
        {
            get;
            set;
        }
        #endregion
    }
}
