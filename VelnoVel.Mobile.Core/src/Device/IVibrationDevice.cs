/*
 * Vibrates the device for the given TimeSpan duration.
 */
namespace VelnoVel.Mobile.Core.Device
{
    using System;

    public interface IVibrationDevice
    {
        void Vibrate(TimeSpan duration);
    }
}
