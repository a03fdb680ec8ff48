/*
 * Converts geolocation values: accuracy modes to meters, and positions to invariant-culture text
 * and well-known-text points. It also resolves the geolocator from Mxp.IoC.
 */
using System;
using System.Globalization;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Device;
using Plugin.Geolocator.Abstractions;

namespace VelnoVel.Mobile.WorkManager.Plugins
{
	public static class LocationPluginExtensions
	{
		public static double ToValueInMeters(this GeolocationAccuracy accuracy)
		{
			// Only High maps to 5 meters; every other mode gives 50.
			return accuracy == GeolocationAccuracy.High ? 5 : 50;
		}

		public static IGeolocator Gps(this IDevice device)
		{
			return Mxp.IoC.Resolve<IGeolocator>();
		}

		public static string Serialize(this Position location)
		{
			if (location == null)
			{
				return String.Empty;
			}

			Check.ArgumentNotNull(location.Longitude, nameof(location.Longitude));
			Check.ArgumentNotNull(location.Latitude, nameof(location.Latitude));

			var longitude = location.Longitude.ToString(CultureInfo.InvariantCulture);
			var latitude = location.Latitude.ToString(CultureInfo.InvariantCulture);
			// Altitude is appended only when it is above zero, and longitude comes first.
			// Longitude 4.9, latitude 52.37 and altitude 12.5 give "4.9 52.37 12.5", which
			// ToWellKnownText wraps as "POINT (4.9 52.37 12.5)".
			string altitude = location.Altitude > 0d ? " " + location.Altitude.ToString(CultureInfo.InvariantCulture) : String.Empty;

			return String.Format(CultureInfo.InvariantCulture, "{0} {1}{2}", longitude, latitude, altitude);
		}

		public static string ToWellKnownText(this Position location)
		{
			return location == null
				? string.Empty
				: string.Format(CultureInfo.InvariantCulture, "POINT ({0})", location.Serialize());
		}
	}
}
