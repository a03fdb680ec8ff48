/*
 * Validation metadata for creating a WorkOrder. Type of work, work description and IsMine are
 * always required. The asset may be given in one of three ways: barcode, free-text lookup or
 * server asset id. Each trigger rule makes its field required only when the other two are empty,
 * so filling any one clears all three requirements.
 */
using VelnoVel.Core;
using VelnoVel.Core.Validations;
using VelnoVel.Core.Validations.Validators;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Validators
{
    [ValidationMetadata(typeof(WorkOrder), 2L)]
    public class WorkOrderCreateValidator
    {
        [Required(triggerRule: nameof(AssetBarcodeRequired))]
        [Visible]
        public string AssetBarcode { get; set; }

        [Required(triggerRule: nameof(AssetLookupFreeTextRequired))]
        [Visible]
        public string AssetLookupFreeText { get; set; }

        [Required(triggerRule: nameof(AssetIdRequired))]
        [Visible]
        public long ServerAssetId { get; set; }

        [Required]
        [Visible]
        public long TypeOfWorkServerId { get; set; }

        [Required]
        [Visible]
        public string WorkRequired { get; set; }

        [Required]
        [Visible]
        public bool? IsMine { get; set; }

        /// <summary>
        /// Example: free text "pump" with no barcode or id makes this false, and AssetIdRequired
        /// false as well; with all three empty every trigger is true and each field is flagged.
        /// </summary>
        public static bool AssetBarcodeRequired(WorkOrder workOrder, ValidationContext context)
        {
            return workOrder.ServerAssetId == null && string.IsNullOrEmpty(workOrder.AssetLookupFreeText);
        }

        /// <summary>
        /// Strings are tested with IsNullOrEmpty and the id with a null check, so an empty barcode
        /// string counts as not given.
        /// </summary>
        public static bool AssetIdRequired(WorkOrder workOrder, ValidationContext context)
        {
            return string.IsNullOrEmpty(workOrder.AssetLookupFreeText) && string.IsNullOrEmpty(workOrder.AssetBarcode);
        }

        public static bool AssetLookupFreeTextRequired(WorkOrder workOrder, ValidationContext context)
        {
            return workOrder.ServerAssetId == null && string.IsNullOrEmpty(workOrder.AssetBarcode);
        }
    }
}
