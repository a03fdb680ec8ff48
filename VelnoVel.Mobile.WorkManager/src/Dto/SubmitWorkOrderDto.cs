/*
 * Pairs a GPS position string with the time work was submitted.
 */
using System;

namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class SubmitWorkOrderDto
    {
        public string GpsPosition { get; set; }
        public DateTime WorkSubmittedOn { get; set; }
    }
}
