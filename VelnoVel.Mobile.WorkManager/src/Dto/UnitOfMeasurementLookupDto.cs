/*
 * Converts a unit of measurement lookup result into a LookupUnitOfMeasurement with the same code,
 * description and server id.
 */
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class UnitOfMeasurementLookupDto
    {
        public long? Id { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }

        public LookupUnitOfMeasurement AsUnitOfMeasurement()
        {
            // A null Id makes Id.Value throw InvalidOperationException here.
            return new LookupUnitOfMeasurement
            {
                ServerId = Id.Value,
                Code = Code,
                Description = Description
            };
        }
    }
}
