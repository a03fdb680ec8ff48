/*
 * Captures the current GPS position and parses well-known text into a simple latitude and
 * longitude pair. Capture first checks availability, enablement and permission. It then brackets
 * the request with LocationCaptureEvent messages and shows feedback through the injected
 * ILocationPresenter. The geolocator is resolved from the device on first use, unless one has
 * already been assigned through Gps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;
using Plugin.Geolocator.Abstractions;

namespace VelnoVel.Mobile.WorkManager.Plugins
{
	public class LocationHelper : ILocationHelper
	{
		private IGeolocator _gps;

		/// <summary>
		/// Timeout for one position request, in milliseconds (40 seconds).
		/// </summary>
		private const int PositionTimeout = 40000;

		private ILocationPresenter Presenter { get; }

		public LocationHelper(ILocationPresenter presenter, IAppPermissions appPermissions)
		{
			Presenter = presenter;
			AppPermissions = appPermissions;
		}

		public async Task<Position> FindCurrentGpsPositionAsync(GeolocationAccuracy accuracyMode)
		{
			Position gpsPosition = null;

			// The && chain short-circuits, so permission is asked for only when geolocation is
			// available and enabled. If any check fails, the method returns null with no message.
			if (Gps.IsGeolocationAvailable && Gps.IsGeolocationEnabled && await AppPermissions.AllowUseLocationAsync())
			{
				try
				{
					Mxp.Messenger.Publish(new LocationCaptureEvent(this, isCapturing: true));
					await Presenter.ShowLocationCaptureAsync();

					gpsPosition = await Gps.GetPositionAsync(TimeSpan.FromMilliseconds(PositionTimeout));
					// A null position shows the cancelled message and still returns null.
					if (gpsPosition == null)
					{
						await Presenter.ShowLocationErrorAsync(AppResources.ErrorGpsCancelled);
					}
				}
				catch (OperationCanceledException)
				{
					await Presenter.ShowLocationErrorAsync(AppResources.ErrorGpsCancelled);
					return null;
				}
				catch (Exception exception)
				{
					// If the inner exception is a GeolocationException, only its error code is
					// logged; otherwise the full exception text is logged. The toast shows the
					// outer exception's message.
					var geoException = exception.InnerException as GeolocationException;
					string errorMessage = geoException != null
						? geoException.Error.ToString()
						: exception.ToString();

					Mxp.Logger.Error(errorMessage);

					await Presenter.ShowLocationErrorAsync(exception.Message);
					return null;
				}
				finally
				{
					// Runs on every exit from the try, including the returns in the catch blocks,
					// so the capturing flag is always cleared.
					Mxp.Messenger.Publish(new LocationCaptureEvent(this, isCapturing: false));
				}
			}

			return gpsPosition;
		}

		public SimpleLocation GetSimpleLocationFromWellKnownString(string wellKnownText, Notification notification)
		{
			GpsData location;
			var errors = new List<string>();
			var simpleLocation = new SimpleLocation();

			// On success only the first location is used, and an empty list leaves the default
			// SimpleLocation. On failure the default is also returned, so callers tell the two
			// cases apart through the notification.
			if (wellKnownText.TryDeserializeToGpsData(errors, out location))
			{
				if (location.Locations.Any())
				{
					simpleLocation.Latitude = location.Locations[0].Latitude;
					simpleLocation.Longitude = location.Locations[0].Longitude;
				}
			}
			else
			{
				foreach (var error in errors)
				{
					notification.Add(new NotificationItem(error));
				}
			}

			return simpleLocation;
		}

		public IAppPermissions AppPermissions { get; set; }

		public IGeolocator Gps
		{
			get
			{
				return _gps ?? (_gps = Mxp.Device.Gps());
			}

			set
			{
				_gps = value;
			}
		}
	}
}
