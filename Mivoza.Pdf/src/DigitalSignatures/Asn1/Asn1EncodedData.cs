/*
 * Wraps an element that is already DER-encoded by copying its bytes and taking the tag from the
 * first byte's low five bits; GetContentBytes strips the header and returns the contents.
 */
using System;

namespace Mivoza.Pdf.DigitalSignatures.Asn1
{
	public class Asn1EncodedData : Asn1Object
	{
		internal Asn1EncodedData(byte[] encodedData)
		{
			tag = (Asn1Tag)(encodedData[0] & 31);
			derEncoded = new byte[encodedData.Length];
			Array.Copy(encodedData, 0, derEncoded, 0, encodedData.Length);
			isObjectEncoded = true;
		}

		internal override int GetEncodedLength()
		{
			return derEncoded.Length;
		}

		public byte[] Value
		{
			get
			{
				return derEncoded;
			}
		}

		internal byte[] GetContentBytes()
		{
			int headerLength = 2;

			// In the long form the low seven bits count the length octets that follow, so a header
			// of 30 82 01 00 is four bytes.
			if (derEncoded[1] > 127)
			{
				int lengthByteCount = derEncoded[1] & 127;
				headerLength += lengthByteCount;
			}

			byte[] content = new byte[derEncoded.Length - headerLength];
			Buffer.BlockCopy(derEncoded, headerLength, content, 0, content.Length);
			return content;
		}
	}
}
