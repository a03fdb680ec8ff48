/*
 * Carries a new downtime record with an optional start, end, duration, loss reason id and
 * free-text notes.
 */
using System;

namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class InsertWorkOrderDowntimeDto
    {
        public DateTime? DownFrom { get; set; }

        public long? DowntimeLossId { get; set; }

        public DateTime? DownTo { get; set; }

        public int? Duration { get; set; }

        public string Notes { get; set; }
    }
}
