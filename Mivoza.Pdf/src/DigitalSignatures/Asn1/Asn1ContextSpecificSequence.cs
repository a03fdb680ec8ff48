/*
 * Builds sequences tagged with the context-specific class bit (128) plus the given number, unless
 * contextSpecific is false; TagNumber recovers the number.
 */
namespace Mivoza.Pdf.DigitalSignatures.Asn1
{
	public class Asn1ContextSpecificSequence : Asn1Sequence
	{
		internal Asn1ContextSpecificSequence(int tagNumber, bool contextSpecific = true)
		{
			tag = contextSpecific == false ? (Asn1Tag)tagNumber : (Asn1Tag)(128 + tagNumber);
		}

		internal int TagNumber
		{
			get
			{
				return (int)Tag & 31;
			}
		}
	}
}
