/*
 * Encodes an ASN.1 OCTET STRING in the constructor as a tag byte, the length octets from
 * GetLengthBytes, and the value bytes, and rejects null; ToString gives the value as hex text.
 */
using System;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.DigitalSignatures.Asn1
{
	public class Asn1OctetString : Asn1Object
	{
		private byte[] value;

		internal Asn1OctetString(byte[] value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value cannot be null.");
			}

			tag = Asn1Tag.OctetString;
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
			string text = StringHelper.ToHexString(value);

			if (text != string.Empty)
			{
				// Drops the first and last characters of the hex text; empty text is returned as
				// it is, because Substring would throw on it.
				text = text.Substring(1, text.Length - 2);
			}

			return text;
		}
	}
}
