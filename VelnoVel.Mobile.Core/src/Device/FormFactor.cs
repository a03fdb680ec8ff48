/*
 * Device size class reported by IDeviceInfo.FormFactor; Unknown is the default zero value.
 */
namespace VelnoVel.Mobile.Core.Device
{
    public enum FormFactor
    {
        Unknown,
        Phone,
        Tablet
    }
}
