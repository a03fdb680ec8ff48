/*
 * Holds sync preferences. The constructor forces documents onto Wi-Fi only whenever all syncing is
 * Wi-Fi only; e.g. (true, false, 15) gives DocumentsWifiOnly true. The setters do not enforce this
 * later.
 */
using System.Globalization;

namespace VelnoVel.Mobile.WorkManager.Sync
{
	public class SyncSettings
	{
		public SyncSettings(bool wifiOnly, bool documentsWifiOnly, int intervalInMinutes)
		{
			WifiOnly = wifiOnly;
			DocumentsWifiOnly = wifiOnly || documentsWifiOnly;
			IntervalInMinutes = intervalInMinutes;
		}

		public bool WifiOnly { get; set; }
		public bool DocumentsWifiOnly { get; set; }
		public int IntervalInMinutes { get; set; }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "[Wifi Only={0} Documents Wifi Only={1} Interval={2}]", WifiOnly, DocumentsWifiOnly, IntervalInMinutes);
		}
	}
}
