/*
 * Single entry point grouping device capabilities, device information, log capture and vibration.
 */
namespace VelnoVel.Mobile.Core.Device
{
	public interface IDevice
	{
		IDeviceCapabilities Capabilities { get; }
		IDeviceInfo Info { get; }
		IDeviceLog Log { get; }
		IVibrationDevice Vibration { get; }
	}
}
