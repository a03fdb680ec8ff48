/*
 * Carries the editable downtime fields for a patch. Unlike the insert form, it has no Duration.
 */
using System;

namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class SaveWorkOrderDowntimePatchInput
    {
        public long? DowntimeLossId { get; set; }
        public DateTime? DownFrom { get; set; }

        public DateTime? DownTo { get; set; }

        public string Notes { get; set; }
    }
}
