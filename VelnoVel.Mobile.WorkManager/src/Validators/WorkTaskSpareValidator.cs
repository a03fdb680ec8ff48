/*
 * Declares validation rules for a spare part on a work task. Item type, approved quantity and used
 * quantity are plain required fields, while required quantity, warehouse item and work order id
 * use rules that read the record. Stock items are the case that adds the warehouse item and work
 * order id checks.
 */
using VelnoVel.Core;
using VelnoVel.Core.Validations;
using VelnoVel.Core.Validations.Validators;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;


namespace VelnoVel.Mobile.WorkManager.Validators
{
    [ValidationMetadata(typeof(WorkTaskSpare))]
    public class WorkTaskSpareValidator
    {
        [Visible]
        [Required]
        public WorkTaskSpareItemType ItemType { get; set; }

        [Visible]
        [Required]
        public double? QuantityApproved { get; set; }

        [Visible]
        [CustomValidation(nameof(WorkTaskSpareValidator.QuantityRequiredRules))]
        public double? QuantityRequired { get; set; }

        [Visible]
        [Required]
        public double? QuantityUsed { get; set; }

        [Visible]
        [Required(nameof(WorkTaskSpareValidator.WarehouseItemServerIdRules))]
        public int? WarehouseItemServerId { get; set; }

        [Visible]
        [CustomValidation(nameof(WorkTaskSpareValidator.WorkOrderIdRules))]
        public int? WorkOrderId { get; set; }

        public static bool QuantityRequiredRules(double? quantityRequired, ValidationContext context, Notification results)
        {
            // The check reads QuantityRequired from the context's target rather than from the
            // passed value, and fails on null, zero or a negative amount.
            var spare = context.Target as WorkTaskSpare;

            if (spare.QuantityRequired == null || spare.QuantityRequired <= 0)
            {
                results.Add(new NotificationItem(AppResources.QuantityRequiredNotSpecified));
            }

            // The answer comes from results.IsValid() after the possible addition, not from a
            // local flag.
            return results.IsValid();
        }

        /// <summary>
        /// Returns true only for a stock item with no warehouse id; any other item type returns
        /// false.
        /// </summary>
        public static bool WarehouseIdRequired(WorkTaskSpare spare, ValidationContext context)
        {
            if (spare.ItemType == WorkTaskSpareItemType.StockItem)
            {
                return spare.WarehouseId == null;
            }

            return false;
        }

        /// <summary>
        /// The warehouse item is required only for stock items that have none set; other item
        /// types never need it.
        /// </summary>
        public static bool WarehouseItemServerIdRules(WorkTaskSpare spare, ValidationContext context)
        {
            if (spare.ItemType == WorkTaskSpareItemType.StockItem)
            {
                return spare.WarehouseItemServerId == null;
            }

            return false;
        }

        /// <summary>
        /// Reads WorkOrderId from the target rather than from the int parameter, and like
        /// QuantityRequiredRules returns results.IsValid().
        /// </summary>
        public static bool WorkOrderIdRules(int workOrderId, ValidationContext context, Notification results)
        {
            var spare = context.Target as WorkTaskSpare;

            // Only an explicit 0 fails here; a null WorkOrderId on a stock item passes this
            // check.
            if (spare.ItemType == WorkTaskSpareItemType.StockItem && spare.WorkOrderId == 0)
            {
                results.Add(new NotificationItem(AppResources.WorkOrderIdNotSpecified));
            }

            return results.IsValid();
        }
    }
}
