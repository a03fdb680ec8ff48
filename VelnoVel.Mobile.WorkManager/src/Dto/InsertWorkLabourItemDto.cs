/*
 * Carries a new labour entry: an estimate, normal time and three overtime bands, all in whole
 * minutes, plus an optional date and staff id.
 */
using System;
using System.Dynamic;

namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class InsertWorkLabourItemDto
    {
        public int EstimatedDurationInMinutes { get; set; }

        public int NormalTimeInMinutes { get; set; }

        public int Overtime1InMinutes { get; set; }

        public int Overtime2InMinutes { get; set; }

        public int Overtime3InMinutes { get; set; }

        public DateTime? PerformedOn { get; set; }

        public long? StaffId { get; set; }
    }
}
