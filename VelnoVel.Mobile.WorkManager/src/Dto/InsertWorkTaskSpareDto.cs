/*
 * Carries a new spare line for a work task. It holds the item's identity and type, the required,
 * approved and used quantities, and an optional supplier, warehouse stock item, unit and price.
 */
using System.Dynamic;

namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class InsertWorkTaskSpareDto
    {
        public string ItemCode { get; set; }

        public string ItemDescription { get; set; }

        public int ItemType { get; set; }

        public double QuantityRequired { get; set; }

        public double ApprovedQuantityRequired { get; set; }

        public double? NettQuantityUsed { get; set; }

        public long? SupplierId { get; set; }

        public long? WarehouseItemStockItemId { get; set; }

        public long? WarehouseItemWarehouseId { get; set; }

        public long? UnitId { get; set; }

        /// <summary>
        /// Uses decimal, not double like the quantities, so the price keeps exact base-10 digits.
        /// </summary>
        public decimal? UnitPriceInSourceCurrency { get; set; }
    }
}
