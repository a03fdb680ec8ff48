/*
 * Carries a work order update limited to the start and completion times, the contractor work and
 * the Version.
 */
using System;

namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class SaveWorkOrderPutInput
    {
        public DateTime? CompletedOn { get; set; }

        public string ContractorWorkPerformed { get; set; }

        public int Version { get; set; }

        public DateTime? WorkStartedOn { get; set; }
    }
}
