/*
 * Carries a task patch with the completion time, meter reading, inspection result, monitoring
 * reading and notes. IsComplete is a plain bool, so if it is never set it is false.
 */
using System;
using System.Dynamic;

namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class SaveWorkOrderTaskPatchInput
    {
        public DateTime? CompletedOn { get; set; }

        public double? CompletedOnMeterReading { get; set; }

        public bool? InspectionPassed { get; set; }

        public bool IsComplete { get; set; }

        public double? MonitoringPointReadingValue { get; set; }

        public string Notes { get; set; }
    }
}
