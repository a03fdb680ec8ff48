/*
 * Records when paused work resumed and the GPS position at that moment.
 */
using System;
using System.Dynamic;

namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class ResumeWorkOrderDto
    {
        public string GpsPosition { get; set; }

        public DateTime WorkResumedOn { get; set; }
    }
}
