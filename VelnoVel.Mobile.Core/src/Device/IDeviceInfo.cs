/*
 * Read-only device details: hardware and firmware strings, integer screen size with orientation,
 * operating system, power source, form factor and memory figures through IMemoryInfo.
 */
namespace VelnoVel.Mobile.Core.Device
{
	public interface IDeviceInfo
	{
		#region Hardware properties

		string Manufacturer { get; }
		string Model { get; }

		string HardwareVersion { get; }
		string FirmwareVersion { get; }
		
		int ScreenHeight { get; }
		int ScreenWidth { get; }
		ScreenOrientation ScreenOrientation { get; }

	    string OperatingSystem { get; }

        PowerSource PowerSource { get; }

        FormFactor FormFactor { get; }

		IMemoryInfo Memory { get; }

		#endregion
	}
}
