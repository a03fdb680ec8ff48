/*
 * Pairs a GPS position string with the time of sign-off.
 */
using System;

namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class SignoffDto
    {
        public string GpsPosition { get; set; }
        public DateTime SignedOffOn { get; set; }
    }
}
