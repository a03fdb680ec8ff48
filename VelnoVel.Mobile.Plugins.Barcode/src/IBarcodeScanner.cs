using System.Threading.Tasks;

namespace VelnoVel.Mobile.Plugins.Barcode
{
    /// <summary>
    /// Interface describing the Barcode scanner. Not all platforms will implement all methods.
    /// </summary>
    public interface IBarcodeScanner
    {
        /// <summary>
        /// Starts an autofocus
        /// </summary>
        void AutoFocus();

        /// <summary>
        /// Cancel barcode scanner.
        /// </summary>
        void Cancel();

        /// <summary>
        /// Pauses the analysis of captured video frames.
        /// </summary>
        void PauseAnalysis();

        /// <summary>
        /// Resumes the analysis of captured video frames.
        /// </summary>
        void ResumeAnalysis();

        /// <summary>
        /// Scan for barcodes.
        /// </summary>
        /// <returns>The async task with the barcode result.</returns>
        Task<BarcodeScanResult> Scan();

        /// <summary>
        /// Toggles the flash torch.
        /// </summary>
        void ToggleTorch();

        /// <summary>
        /// Turns on flash torch.
        /// </summary>
        /// <param name="on">If set to <c>true</c> flash is turned on.</param>
        void Torch(bool on);
    }
}
