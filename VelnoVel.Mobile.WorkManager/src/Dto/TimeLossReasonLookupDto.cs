/*
 * Converts a time-loss reason lookup result into a LookupTimeLossReason with the same code,
 * description and server id.
 */
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class TimeLossReasonLookupDto
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public long? Id { get; set; }

        public LookupTimeLossReason AsTimeLossReason()
        {
            // A null Id makes Id.Value throw InvalidOperationException here.
            return new LookupTimeLossReason
            {
                ServerId = Id.Value,
                Code = Code,
                Description = Description
            };
        }
    }
}
