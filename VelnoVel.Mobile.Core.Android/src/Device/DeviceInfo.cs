/*
 * Reports facts about the Android device the app runs on. Build values and the memory object are
 * read once in the constructor. The OS text, power source, screen size and orientation are read
 * again from the live application context on every access, so they follow rotation and charger
 * changes. ToString gathers all of these into one diagnostic line.
 */
using System;
using System.Globalization;

using Android.App;
using Android.Content;
using Android.Hardware.Usb;
using Android.OS;

using VelnoVel.Core;
using VelnoVel.Mobile.Core;

using Orientation = Android.Content.Res.Orientation;

namespace VelnoVel.Mobile.Core.Device
{
    /// <summary>
    /// Information about the Device.
    /// </summary>
    public sealed class DeviceInfo : IDeviceInfo
    {
        public DeviceInfo()
        {
            Model = Build.Model;
            Manufacturer = Build.Manufacturer;
            FirmwareVersion = Build.Product;
            HardwareVersion = Build.Hardware;
            Memory = new MemoryInfo();
            // FormFactor is never detected here and stays Unknown for the life of the instance.
            FormFactor = FormFactor.Unknown;
        }

        public string FirmwareVersion { get; }

        public FormFactor FormFactor { get; }

        public string HardwareVersion { get; }

        public string Manufacturer { get; }

        public IMemoryInfo Memory { get; }

        public string Model { get; }

        /// <summary>
        /// Combines the release name with the numeric API level, e.g. release "13" with SdkInt 33
        /// gives "Android 13 SDK 33"; the invariant culture keeps the number free of locale
        /// formatting.
        /// </summary>
        public string OperatingSystem =>
            string.Format(
                CultureInfo.InvariantCulture,
                "Android {0} SDK {1}",
                Build.VERSION.Release,
                (int)Build.VERSION.SdkInt);

        public PowerSource PowerSource => IsBatteryPluggedIn(Application.Context) ? PowerSource.External : PowerSource.Battery;

        /// <summary>
        /// Height and width are density-independent pixels from the current configuration, not
        /// physical pixels.
        /// </summary>
        public int ScreenHeight => Application.Context.Resources.Configuration.ScreenHeightDp;

        public ScreenOrientation ScreenOrientation
        {
            get
            {
                switch (Application.Context.Resources.Configuration.Orientation)
                {
                    case Orientation.Landscape:
                        return ScreenOrientation.Landscape;
                    case Orientation.Portrait:
                        return ScreenOrientation.Portrait;
                    case Orientation.Square:
                        return ScreenOrientation.Square;
                    case Orientation.Undefined:
                        return ScreenOrientation.Unknown;
                    default:
                        // Any orientation value outside the four mapped ones throws rather than
                        // falling back to Unknown.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public int ScreenWidth => Application.Context.Resources.Configuration.ScreenWidthDp;

        public static bool IsBatteryPluggedIn(Context context)
        {
            var filter = new IntentFilter(Intent.ActionBatteryChanged);
            // A null receiver subscribes to nothing; the call only returns the last sticky
            // battery-changed broadcast, or null when there is none, which counts as not plugged
            // in.
            var batteryStatus = context.RegisterReceiver(null, filter);

            if (batteryStatus == null)
                return false;

            // The returned Intent contains the plug states:
            // BATTERY_PLUGGED_AC = 1, BATTERY_PLUGGED_USB = 2

            var chargePlug = batteryStatus.GetIntExtra(BatteryManager.ExtraPlugged, -1);
            var acCharge = (int)Android.OS.BatteryPlugged.Ac;
            var usbCharge = (int)Android.OS.BatteryPlugged.Usb;

            // Only AC and USB count as plugged in; a missing extra (the -1 default) or any other
            // plug value yields false, so PowerSource reports Battery.
            return chargePlug == usbCharge || chargePlug == acCharge;
        }

        public override string ToString()
        {
            return $"Model={Model}; Manufacturer={Manufacturer}; HardwareVersion={HardwareVersion}; FirmwareVersion={FirmwareVersion}; " +
                   $"Screen={ScreenOrientation}[{ScreenHeight}H x {ScreenWidth}W];  OS={OperatingSystem}; Power={PowerSource}; FormFactor={FormFactor}; " +
                   $"Memory={Memory};Culture={CultureInfo.CurrentUICulture.Name}";
        }
    }
}
