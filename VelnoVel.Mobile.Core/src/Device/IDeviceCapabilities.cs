namespace VelnoVel.Mobile.Core.Device
{
    using System.Threading.Tasks;

    /// <summary>
    /// Asynchronous yes-or-no queries for hardware presence; each returns a Task, so callers await
    /// the answer rather than reading it synchronously.
    /// </summary>
    public interface IDeviceCapabilities
	{
		#region Hardware capabilities

		Task<bool> HasGyroscopeSensor();

		Task<bool> HasAccelerometerSensor();

		Task<bool> HasCompass();

		Task<bool> HasBackCamera();

		Task<bool> HasFrontCamera();

		Task<bool> HasCamera();

		Task<bool> HasProximitySensor();

		#endregion
	}
}
