/*
 * ASN.1 universal tag numbers by name, from 0 to 24 with gaps.
 */
namespace Mivoza.Pdf.DigitalSignatures.Asn1
{
    /// <summary>
    /// Represents an ASN.1 tag value.
    /// </summary>
    public enum Asn1Tag
    {
        EndOfContent = 0,
        Boolean = 1,
        Integer = 2,
        BitString = 3,
        OctetString = 4,
        Null = 5,
        ObjectIdentifier = 6,
        Utf8String = 12,
        Sequence = 16,
        Set = 17,
        PrintableString = 19,
        IA5String = 22,
        UtcTime = 23,
        GeneralizedTime = 24,
        /// <summary>
        /// 128 is the context-specific class bit, not a universal tag number.
        /// </summary>
        ContextSpecific = 128
    }
}
