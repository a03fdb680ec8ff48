/*
 * Kinds of preconfigured reason, for a pause or for skipping a barcode; the pause reason is 0.
 */
namespace VelnoVel.Mobile.WorkManager
{
    public enum PreconfiguredReasonClassification
    {
        WorkManagerPauseReason,
        WorkManagerBarcodeSkipReason
    }
}
