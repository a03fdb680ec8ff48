/*
 * Holds an ASN.1 IA5String as ASCII-decoded text and encodes it at once in DerEncode as a tag
 * byte, the length octets from GetLengthBytes, and the text's ASCII bytes.
 */
using System.Text;
using Mivoza.Pdf.DigitalSignatures.Asn1;
using System;

namespace Mivoza.Pdf.NetStandard
{
    internal class Asn1IA5String : Asn1Object
    {
        private string value;

        internal Asn1IA5String(byte[] value)
        {
            tag = Asn1Tag.IA5String;

            // Null and empty input both give empty text, so the encoding has zero content bytes.
            if (value == null || value.Length == 0)
            {
                this.value = string.Empty;
            }
            else
            {
                // Bytes above 0x7F decode as '?', so the encoding can differ from the input bytes.
                this.value = Encoding.ASCII.GetString(value);
            }

            DerEncode();
        }

        protected override void DerEncode()
        {
            byte[] bytes = Encoding.ASCII.GetBytes(value);
            int length = 1 + bytes.Length;

            byte[] lengthBytes = GetLengthBytes(bytes.Length);
            length += lengthBytes.Length;

            derEncoded = new byte[length];
            derEncoded[0] = (byte)tag;

            Array.Copy(lengthBytes, 0, derEncoded, 1, lengthBytes.Length);
            Array.Copy(bytes, 0, derEncoded, 1 + lengthBytes.Length, bytes.Length);

            isObjectEncoded = true;
        }

        internal override int GetEncodedLength()
        {
            return derEncoded.Length;
        }
    }
}
