/*
 * Declares the required-code rule for a work order.
 */
using VelnoVel.Core.Validations;
using VelnoVel.Core.Validations.Validators;
using VelnoVel.Mobile.WorkManager.Models;


namespace VelnoVel.Mobile.WorkManager.Validators
{
    [ValidationMetadata(typeof(WorkOrder))]
    public class WorkOrderValidator
    {
        [Visible]
        [Required(nameof(WorkOrderValidator.WorkOrderCodeRequired))]
        public double? Code { get; set; }

        public static bool WorkOrderCodeRequired(WorkOrder workOrder, ValidationContext context)
        {
            // Only work orders that already have a server id are flagged, and only when their code
            // is null or empty.
            return workOrder.ServerId != null && string.IsNullOrEmpty(workOrder.Code);
        }
    }
}
