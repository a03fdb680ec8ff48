/*
 * Carries a task save with completion fields and a Version. Here IsComplete is nullable, so if it
 * is never set it stays null rather than false.
 */
using System;
using System.Dynamic;

namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class SaveWorkTaskDto
    {
        public DateTime? CompletedOn { get; set; }

        public double? CompletedOnMeterReading { get; set; }

        public bool? InspectionPassed { get; set; }

        public bool? IsComplete { get; set; }

        public double? MonitoringPointReadingValue { get; set; }
        
        public int Version { get; set; }
    }
}
