namespace Mivoza.Pdf.DigitalSignatures
{
    /// <summary>
    /// Specifies the digest algorithm used to sign a PDF document.
    /// </summary>
    public enum PdfDigitalSignatureDigestAlgorithm
    {
        /// <summary>
        /// Unknown is 0, so an unset value of this enum reads as Unknown, not as a real algorithm.
        /// </summary>
        Unknown,
        Sha1,
        Sha256,
        Sha384,
        Sha512,
    }
}
