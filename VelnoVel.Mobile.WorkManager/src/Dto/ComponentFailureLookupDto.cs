/*
 * Holds one component failure lookup row and converts it into a LookupFailure model that is linked
 * to its failure type.
 */
using System;
using System.Dynamic;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class ComponentFailureLookupDto
    {
        public string Code { get; set; }

        public string Description { get; set; }

        public long Id { get; set; }

        public long FailureTypeId { get; set; }

        /// <summary>
        /// Id and FailureTypeId are non-nullable longs, so if they are never set they stay 0 and
        /// are copied as 0 instead of failing.
        /// </summary>
        public LookupFailure AsLookupFailure()
        {
            return new LookupFailure
            {
                ServerId = Id,
                Code = Code,
                Description = Description,
                FailureTypeServerId = FailureTypeId
            };
        }

        public int Version { get; set; }
    }
}
