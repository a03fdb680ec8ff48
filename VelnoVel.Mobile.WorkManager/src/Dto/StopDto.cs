/*
 * Pairs a GPS position string with the time work stopped.
 */
using System;

namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class StopDto
    {
        public string GpsPosition { get; set; }
        public DateTime WorkStoppedOn { get; set; }
    }
}
