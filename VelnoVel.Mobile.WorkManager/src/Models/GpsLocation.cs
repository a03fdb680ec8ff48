/*
 * One GPS point with latitude and longitude and optional altitude and measure; it implements
 * IGpsLocation so the well-known-text serializer can format it.
 */
using VelnoVel.Mobile.Core.Models;

namespace VelnoVel.Mobile.WorkManager.Models {
    public class GpsLocation : Entity, IGpsLocation {

        #region variables

        /// <summary>
        /// The serializer writes measure only when altitude also has a value, so a point with
        /// altitude null and measure 5 comes out as just "lon lat".
        /// </summary>
        private double? _altitude;
        /// <summary>
        /// Latitude and longitude are plain doubles, so a new point reads 0, 0 until they are set.
        /// </summary>
        private double _latitude;
        private double _longitude;
        private double? _measure;
        #endregion

        public GpsLocation () {
        }

        #region accessors

        public double? Altitude {
            get {
                return _altitude;
            }
            set {
                SetProperty (ref _altitude, value);
            }
        }

        public double Latitude {
            get {
                return _latitude;
            }
            set {
                SetProperty (ref _latitude, value);
            }
        }

        public double Longitude {
            get {
                return _longitude;
            }
            set {
                SetProperty (ref _longitude, value);
            }
        }

        public double? Measure {
            get {
                return _measure;
            }
            set {
                SetProperty (ref _measure, value);
            }
        }

        #endregion
    }
}
