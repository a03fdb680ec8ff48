/*
 * Device power supply reported by IDeviceInfo.PowerSource; Unknown is the default zero value.
 */
namespace VelnoVel.Mobile.Core.Device
{
	public enum PowerSource
	{
		Unknown,
		Battery,
		External
	}
}
