/*
 * Carries a partial update to a work order: timestamps, contractor work, the failed component,
 * failure type, failure, root cause and repair type ids, plus the code, work type and Version.
 */
using System;
using System.Dynamic;

namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class SaveWorkOrderPatchInput
    {
        public DateTime? CompletedOn { get; set; }

        public string ContractorWorkPerformed { get; set; }

        public int Version { get; set; }

        public DateTime? WorkStartedOn { get; set; }

        public long? FailedComponentId { get; set; }

        public long? FailureTypeId { get; set; }

        public long? FailureId { get; set; }

        public long? RootCauseId { get; set; }

        public long? RepairTypeId { get; set; }

        public string Notes { get; set; }

        public string Code { get; set; }

        public long? TypeOfWorkId { get; set; }
    }
}
