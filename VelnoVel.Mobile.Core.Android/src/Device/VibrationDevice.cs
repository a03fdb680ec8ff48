using Android.App;
using Android.Content;
using Android.OS;
using System;

namespace VelnoVel.Mobile.Core.Device
{
    public class VibrationDevice : IVibrationDevice
    {
        /// <summary>
        /// Vibrates the device for the specified time.
        /// </summary>
        /// <param name="duration">The time to vibrate</param>
        public void Vibrate(TimeSpan duration)
        {
            // Vibrator is converted to an .aar stub instead of the expected .dll
            // so its type cannot be seen here.
            // This causes compile problems since it doesn't know to include the .aar and refit.
            // As a woraround use an as cast to make the compiler happy.
            var vibrator = Application.Context.GetSystemService(Context.VibratorService) as Vibrator;
            // Milliseconds are truncated to a long, for example 1.5 ms becomes 1. The cast to
            // Vibrator gives null if the service is missing, which makes this line throw.
            vibrator.Vibrate(VibrationEffect.CreateOneShot((long)duration.TotalMilliseconds, VibrationEffect.DefaultAmplitude));
        }
    }
}
