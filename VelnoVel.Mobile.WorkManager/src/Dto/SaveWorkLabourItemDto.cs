/*
 * Carries an update to an existing labour entry. It has the same minute fields as the insert form
 * plus a Version for the record being saved.
 */
using System;
using System.Dynamic;

namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class SaveWorkLabourItemDto
    {
        public int EstimatedDurationInMinutes { get; set; }

        public int NormalTimeInMinutes { get; set; }

        public int Overtime1InMinutes { get; set; }

        public int Overtime2InMinutes { get; set; }

        public int Overtime3InMinutes { get; set; }

        public DateTime? PerformedOn { get; set; }

        public long? StaffId { get; set; }

        public int Version { get; set; }
    }
}
