/*
 * Records when a work order was read and the GPS position at that moment.
 */
using System;
using System.Dynamic;

namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class ReadWorkOrderDto
    {
        public string GpsPosition { get; set; }

        public DateTime WorkReadOn { get; set; }
    }
}
