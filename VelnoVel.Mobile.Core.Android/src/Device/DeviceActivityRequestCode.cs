/*
 * Gives device-related activities fixed integer request codes when they are started for a result.
 */
namespace VelnoVel.Mobile.Core.Device
{
    public enum DeviceActivityRequestCode
    {
        SpeechToText = 1,
        WifiSettings = 2,
        BluetoothSettings = 3,
        DataSettings = 4
    }
}
