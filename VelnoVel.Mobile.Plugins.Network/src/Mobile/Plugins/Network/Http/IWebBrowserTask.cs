using System.Threading.Tasks;
using VelnoVel.Core;

namespace VelnoVel.Mobile.Plugins.Network.Http
{
    /// <summary>
    /// Opens a web page in the device's browser.
    /// </summary>
    public interface IWebBrowserTask
    {
        /// <summary>
        /// Returns the reasons the page could not be opened; empty when it was.
        /// </summary>
        Task<Notification> LaunchUrlAsync(string url);
    }
}
