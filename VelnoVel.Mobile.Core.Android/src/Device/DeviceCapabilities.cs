using Android.App;
using Android.Content.PM;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.Core.Device
{
    /// <summary>
    ///     Interface defining the set of services that will respond to underlying device capabilities
    /// </summary>
    public sealed class DeviceCapabilities : IDeviceCapabilities
    {
        /// <summary>
        /// Each feature check calls PackageManager at most once and then caches the answer for the
        /// life of this instance.
        /// </summary>
        private readonly Lazy<bool> _hasAccelerometerSensor;

        private readonly Lazy<bool> _hasBackCamera;

        private readonly Lazy<bool> _hasCompass;

        private readonly Lazy<bool> _hasFrontCamera;

        private readonly Lazy<bool> _hasGyroscopeSensor;

        private readonly Lazy<bool> _hasProximitySensor;

        public DeviceCapabilities()
        {
            _hasAccelerometerSensor = new Lazy<bool>(() => Application.Context.PackageManager.HasSystemFeature(PackageManager.FeatureSensorAccelerometer));
            _hasCompass = new Lazy<bool>(() => Application.Context.PackageManager.HasSystemFeature(PackageManager.FeatureSensorCompass));
            _hasProximitySensor = new Lazy<bool>(() => Application.Context.PackageManager.HasSystemFeature(PackageManager.FeatureSensorProximity));
            _hasGyroscopeSensor = new Lazy<bool>(() => Application.Context.PackageManager.HasSystemFeature(PackageManager.FeatureSensorGyroscope));
            _hasFrontCamera = new Lazy<bool>(() => Application.Context.PackageManager.HasSystemFeature(PackageManager.FeatureCameraFront));
            _hasBackCamera = new Lazy<bool>(() => Application.Context.PackageManager.HasSystemFeature(PackageManager.FeatureCamera));
        }

        /// <summary>
        /// Determines if the device has an accelerometer sensor an can be read.
        /// </summary>
        /// <returns>True if the device has a <see cref="IAccelerometerSensor"/></returns>
        public Task<bool> HasAccelerometerSensor()
        {
            return Task.FromResult(_hasAccelerometerSensor.Value);
        }

        /// <summary>
        /// Determines if the device has a (Rear or Back facing) camera.
        /// </summary>
        /// <returns>True if the device has a primary (Back facing) camera</returns>
        public Task<bool> HasBackCamera()
        {
            return Task.FromResult(_hasBackCamera.Value);
        }

        /// <summary>
        /// Determines if the device has a compass sensor an can be read.
        /// </summary>
        /// <returns>True if the device has a <see cref="ICompass"/></returns>
        public Task<bool> HasCompass()
        {
            return Task.FromResult(_hasCompass.Value);
        }

        /// <summary>
        /// Determines if the device has a (Front facing) camera.
        /// </summary>
        /// <returns>True if the device has a front facing camera</returns>
        public Task<bool> HasFrontCamera()
        {
            return Task.FromResult(_hasFrontCamera.Value);
        }

        /// <summary>
        /// Determines if the device has a camera (front or back).
        /// </summary>
        /// <returns>True if the device has a camera</returns>
        public async Task<bool> HasCamera()
        {
            var result = await HasFrontCamera();
            if (!result)
            {
                result = await HasBackCamera();
            }

            return result;
        }

        /// <summary>
        /// Determines if the device has a gyroscope sensor an can be read.
        /// </summary>
        /// <returns>True if the device has a <see cref="IGyroscopeSensor"/></returns>
        public Task<bool> HasGyroscopeSensor()
        {
            return Task.FromResult(_hasGyroscopeSensor.Value);
        }

        /// <summary>
        /// Determines if the device has a proximity sensor.
        /// </summary>
        /// <returns>True if the device has a proximity sensor</returns>
        public Task<bool> HasProximitySensor()
        {
            return Task.FromResult(_hasProximitySensor.Value);
        }

        /// <summary>
        /// Reading .Result here does not block, since every task returned above has already
        /// completed.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture,
                "HasGyroScope={0}; HasAccelerometer={1}; HasCompass={2}; HasPrimaryCamera={3}; HasFrontCamera={4}",
                HasGyroscopeSensor().Result, HasAccelerometerSensor().Result, HasCompass().Result, HasBackCamera().Result, HasFrontCamera().Result);
        }
    }
}
