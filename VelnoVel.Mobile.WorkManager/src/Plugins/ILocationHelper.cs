/*
 * Location helpers: an asynchronous current GPS position with Default or High accuracy, and the
 * conversion of a well-known text string into a SimpleLocation, with a Notification passed in for
 * outcomes.
 */
using Plugin.Geolocator.Abstractions;
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Plugins
{
    public enum GeolocationAccuracy
    {
        Default,
        High
    }

    public interface ILocationHelper
    {
        Task<Position> FindCurrentGpsPositionAsync(GeolocationAccuracy accuracyMode);
        SimpleLocation GetSimpleLocationFromWellKnownString(string wellKnownText, Notification notification);
    }
}
