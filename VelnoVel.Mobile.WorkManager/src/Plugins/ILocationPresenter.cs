/*
 * Declares what a location presenter must offer: asynchronously showing a location error message
 * and showing location capture.
 */
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Plugins
{
    public interface ILocationPresenter
    {
        Task ShowLocationErrorAsync(string message);
        Task ShowLocationCaptureAsync();
    }
}
