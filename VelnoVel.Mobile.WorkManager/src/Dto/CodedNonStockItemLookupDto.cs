/*
 * Holds one coded non-stock item lookup row, with its unit and supplier, and maps it into a
 * LookupCodedNonStockItem model.
 */
using System.Dynamic;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class CodedNonStockItemLookupDto
    {
        public string Code { get; set; }

        public string Description { get; set; }

        public long? Id { get; set; }

        public string UnitCode { get; set; }

        public string UnitDescription { get; set; }

        public long? UnitId { get; set; }

        public string SupplierCode { get; set; }

        public string SupplierDescription { get; set; }

        public long? SupplierId { get; set; }

        /// <summary>
        /// Id and UnitId are read through .Value and throw when null, but SupplierId is passed as
        /// is. For example, Id 5 with UnitId null throws, while Id 5, UnitId 2 and SupplierId null
        /// gives SupplierServerId null.
        /// </summary>
        public LookupCodedNonStockItem AsCodedNonStockItem()
        {
            return new LookupCodedNonStockItem
            {
                ServerId = Id.Value,
                Code = Code,
                Description = Description,
                UnitServerId = UnitId.Value,
                UnitCode = UnitCode,
                UnitDescription = UnitDescription,
                SupplierCode = SupplierCode,
                SupplierDescription = SupplierDescription,
                SupplierServerId = SupplierId
            };
        }
    }
}
