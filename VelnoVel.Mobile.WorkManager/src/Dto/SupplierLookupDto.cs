/*
 * Holds a supplier lookup result and converts it into a LookupSupplier, carrying the supplier's
 * currency code and currency id along.
 */
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class SupplierLookupDto
    {
        public string Code { get; set; }
        public string CurrencyCode { get; set; }
        public long CurrencyId { get; set; }
        public string Description { get; set; }
        public long? Id { get; set; }

        public LookupSupplier AsSupplier()
        {
            // Id must be set, as Id.Value throws InvalidOperationException when null; CurrencyId
            // is non-nullable and assigned directly.
            return new LookupSupplier
            {
                ServerId = Id.Value,
                Code = Code,
                Description = Description,
                CurrencyCode = CurrencyCode,
                CurrencyId = CurrencyId
            };
        }
    }
}
