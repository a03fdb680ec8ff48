/*
 * Records a work pause: the time it happened, the GPS position, a free-text reason and an optional
 * preconfigured reason id.
 */
using System;
using System.Dynamic;

namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class PauseDto
    {
        public string GpsPosition { get; set; }

        public string Reason { get; set; }

        public DateTime WorkPausedOn { get; set; }

        public long? PreconfiguredReasonServerId { get; set; }
    }
}
