namespace Mivoza.Pdf.DigitalSignatures
{
    /// <summary>
    /// OnComputeSignature is a public delegate field, so it is null until assigned and can hold
    /// several handlers through +=.
    /// </summary>
    public class PdfCmsDigitalSignature : PdfDigitalSignature
    {
        #region data members

        /// <summary>
        /// Provides custom digital signature data.
        /// </summary>
        public ComputeSignature OnComputeSignature;

        #endregion
    }
}
