/*
 * Encodes an ASN.1 BIT STRING in the constructor as a tag byte, the length octets from
 * GetLengthBytes, and the value bytes unchanged; ToString prints the value's bits.
 */
using System;
using System.Text;

namespace Mivoza.Pdf.DigitalSignatures.Asn1
{
	public class Asn1BitString : Asn1Object
	{
		private byte[] value;

		internal Asn1BitString(byte[] value)
		{
			tag = Asn1Tag.BitString;
			int length = 1 + value.Length;

			byte[] lengthBytes = GetLengthBytes(value.Length);
			length += lengthBytes.Length;

			derEncoded = new byte[length];
			derEncoded[0] = (byte)tag;

			Array.Copy(lengthBytes, 0, derEncoded, 1, lengthBytes.Length);
			Array.Copy(value, 0, derEncoded, 1 + lengthBytes.Length, value.Length);

			isObjectEncoded = true;

			this.value = value;
		}

		internal override int GetEncodedLength()
		{
			return derEncoded.Length;
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();

			// Starts at index 1 because the first content byte of a BIT STRING holds the
			// unused-bit count, so {0x00, 0xA0} prints "10100000".
			for (int i = 1; i < value.Length; i++)
			{
				byte currentByte = value[i];

				for (int bit = 7; bit >= 0; bit--)
				{
					builder.Append(((currentByte) >> bit) & 1);
				}
			}

			return builder.ToString();
		}
	}
}
