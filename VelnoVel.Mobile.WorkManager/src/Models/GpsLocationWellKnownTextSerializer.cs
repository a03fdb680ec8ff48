using System.Globalization;

using VelnoVel.Core;

namespace VelnoVel.Mobile.WorkManager.Models {
    public static class GpsLocationWellKnownTextSerializer {

        /// <summary>
        /// Serializes a gps location.
        /// </summary>
        /// <returns>A string in the format: "{long} {lat} {elevation} {measure}", where elevation and measure are optional.</returns>
        /// <param name="location">Location.</param>
        public static string Serialize(this IGpsLocation location) {

            // A null location yields an empty string rather than an error.
            if (location == null)
                return string.Empty;

            Check.ArgumentNotNull (location.Longitude, "Longitude");
            Check.ArgumentNotNull (location.Latitude, "Latitude");

            // Invariant culture keeps a dot as the decimal separator on every device locale, which
            // the text format needs.
            var longitude = location.Longitude.ToString (CultureInfo.InvariantCulture);
            var latitude = location.Latitude.ToString (CultureInfo.InvariantCulture);
            var altitude = string.Empty;
            var measure = string.Empty;

            if (location.Altitude.HasValue) {
                altitude = string.Concat (" ", location.Altitude.Value.ToString (CultureInfo.InvariantCulture));

                if (location.Measure.HasValue)
                    measure = string.Concat (" ", location.Measure.Value.ToString (CultureInfo.InvariantCulture));
            }

            return string.Format (CultureInfo.InvariantCulture, "{0} {1}{2}{3}", longitude, latitude, altitude, measure);
        }

        /// <summary>
        /// Serializes a gps location into a well known text (WKT) format.
        /// </summary>
        /// <returns>The WKT string of the location, in the format: "POINT (...)".</returns>
        /// <param name="location">Location.</param>
        public static string ToWellKnownText(this IGpsLocation location) {

            if (location == null)
                return string.Empty;

            return string.Format (CultureInfo.InvariantCulture, "POINT ({0})", location.Serialize ());
        }

    }
}
