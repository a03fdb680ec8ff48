/*
 * Holds a stock item lookup result and converts it into a StockItem model, copying code,
 * description and unit fields.
 */
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class StockItemLookupDto
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public long? Id { get; set; }
        public string UnitCode { get; set; }
        public string UnitDescription { get; set; }
        public long? UnitId { get; set; }

        public StockItem AsStockItem()
        {
            // Id and UnitId must both be set, since Nullable.Value throws
            // InvalidOperationException when either is null.
            return new StockItem
            {
                ServerId = Id.Value,
                Code = Code,
                Description = Description,
                UnitServerId = UnitId.Value,
                UnitCode = UnitCode,
                UnitDescription = UnitDescription
            };
        }
    }
}
