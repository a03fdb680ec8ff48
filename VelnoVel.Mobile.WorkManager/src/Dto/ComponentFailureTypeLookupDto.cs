/*
 * Holds one component failure type lookup row and converts it into a LookupFailureType model.
 */
using System;
using System.Dynamic;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class ComponentFailureTypeLookupDto
    {
        public string Code { get; set; }

        public string Description { get; set; }

        public long Id { get; set; }

        /// <summary>
        /// Copies Id, Code and Description only. Version does not reach the model, and an Id that
        /// was never set maps to ServerId 0.
        /// </summary>
        public LookupFailureType AsLookupFailureType()
        {
            return new LookupFailureType
            {
                ServerId = Id,
                Code = Code,
                Description = Description
            };
        }

        public int Version { get; set; }
    }
}
