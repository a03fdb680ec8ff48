/*
 * Builds a UTCTime object from the content bytes of a UTCTime value. The text is parsed into a
 * DateTime, and a full encoding made of the tag byte, the length bytes and the content is
 * assembled and marked as already encoded, so GetEncodedLength reports that whole size.
 */
using System;
using System.Text;
using System.Globalization;

namespace Mivoza.Pdf.DigitalSignatures.Asn1
{
	/// <summary>
	/// Represents the ASN1 UTCTime object.
	/// </summary>
    public class Asn1UtcTime : Asn1Object
    {
        private DateTime value;

        /// <summary>
        /// Initializes a new instance of the Asn1UtcTime class.
        /// </summary>
        /// <param name="derEncoded"></param>
        internal Asn1UtcTime(Byte[] derEncoded) : base()
        {
            if (derEncoded == null)
            {
                throw new ArgumentNullException("value");
            }

            tag = Asn1Tag.UtcTime;

            string strValue = Encoding.ASCII.GetString(derEncoded);

            if (strValue.EndsWith("Z"))
            {
                strValue = strValue.Substring(0, strValue.Length - 1);
            }

            // The result of TryParseExact is not checked, so text that does not match yyMMddHHmmss
            // leaves value at DateTime.MinValue. The two-digit year is resolved by the invariant
            // culture's calendar.
            DateTime.TryParseExact(strValue, "yyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out this.value);

            // The size is one tag byte plus the content plus the length bytes; 13 content bytes
            // with a one-byte length give 15.
            int encodedLength = 1 + derEncoded.Length;
            byte[] lengthBytes = GetLengthBytes(derEncoded.Length);
            encodedLength += lengthBytes.Length;

            this.derEncoded = new byte[encodedLength];

            this.derEncoded[0] = (byte)tag;

            Array.Copy(lengthBytes, 0, this.derEncoded, 1, lengthBytes.Length);

            Array.Copy(derEncoded, 0, this.derEncoded, 1 + lengthBytes.Length, derEncoded.Length);

            isObjectEncoded = true;
        }

        internal override int GetEncodedLength()
        {
            return derEncoded.Length;
        }

        /// <summary>
        /// Returns a string representing internal object data.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The output is rebuilt from value, so it ends in Z whether or not the input did.
            return value.ToString("yyMMddHHmmss") + "Z";
        }
    }
}
