/*
 * Screen orientation reported by IDeviceInfo, with a Square case besides portrait and landscape.
 */
namespace VelnoVel.Mobile.Core.Device
{
	public enum ScreenOrientation
	{
		Unknown,
		Portrait,
		Landscape,
		Square
	}
}
