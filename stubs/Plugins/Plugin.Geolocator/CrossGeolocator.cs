// Stands in for Xam.Plugin.Geolocator's CrossGeolocator: the position is the one the host sets.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        /// <summary>The device's geolocator; a host or test may put its own in.</summary>
        public static IGeolocator Current { get; set; } = new GeolocatorImplementation();

        /// <summary>Where the device is. Null: location is switched off on the device.</summary>
        public static Position DevicePosition { get; set; }

        private class GeolocatorImplementation : IGeolocator
        {
            public bool IsGeolocationAvailable => true;

            public bool IsGeolocationEnabled => DevicePosition != null;

            public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
            {
                token?.ThrowIfCancellationRequested();
                var position = DevicePosition;
                if (position == null)
                {
                    throw new GeolocationException(GeolocationError.PositionUnavailable);
                }

                return Task.FromResult(new Position(position.Latitude, position.Longitude) { Altitude = position.Altitude });
            }
        }
    }
}
