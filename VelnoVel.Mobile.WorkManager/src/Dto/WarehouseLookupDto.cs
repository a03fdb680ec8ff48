/*
 * Converts a warehouse lookup result into a LookupWarehouse with the same code, description and
 * server id.
 */
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class WarehouseLookupDto
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public long? Id { get; set; }

        public LookupWarehouse AsWarehouse()
        {
            // A null Id makes Id.Value throw InvalidOperationException here.
            return new LookupWarehouse
            {
                ServerId = Id.Value,
                Code = Code,
                Description = Description
            };
        }
    }
}
