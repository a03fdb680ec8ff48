namespace Mivoza.Pdf.DigitalSignatures
{
    /// <summary>
    /// Determines the certificates bundled to the digital signature.
    /// </summary>
    public enum PdfX509CertificateIncludeOption
    {
        /// <summary>
        /// End certificate only.
        /// </summary>
        EndCertOnly,
        /// <summary>
        /// All certificates in the chain, except root.
        /// </summary>
        ExcludeRoot,
        /// <summary>
        /// All certificates in the chain, including root.
        /// </summary>
        WholeChain,
    }
}
