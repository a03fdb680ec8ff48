

/*
 * Turns a RestSharp.Portable response into a typed value of T through GetResponseData.
 */
namespace VelnoVel.Core.Net.Http.Formatting
{
    #region Using Directives
    using RestSharp.Portable;
    #endregion

    public interface IMediaTypeFormatter<T>
    {
        #region Methods

        T GetResponseData(IRestResponse response);
        #endregion
    }
}
