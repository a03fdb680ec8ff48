/*
 * Holds one required quantity plus optional approved quantity, unit price and net used quantity
 * values.
 */
namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class SaveWorkTaskSparePatchInput
    {
        public double QuantityRequired { get; set; }
        public double? ApprovedQuantityRequired { get; set; }
        public decimal? UnitPriceInSourceCurrency { get; set; }
        public double? NettQuantityUsed { get; set; }
    }
}
