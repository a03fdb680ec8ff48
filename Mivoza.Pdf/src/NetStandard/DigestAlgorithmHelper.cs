/*
 * Turns a signature digest setting into the two things signing needs, an identifier string and a
 * hash object, through two parallel switches over the same four enum values. The methods share no
 * state, and nothing ties their cases together, so adding an algorithm means adding a case to
 * both.
 */
using Mivoza.Pdf.DigitalSignatures;
using System.Security.Cryptography;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.NetStandard
{
    internal class DigestAlgorithmHelper
    {
        /// <summary>
        /// Maps a digest algorithm to its OID; an unknown value returns an empty string.
        /// </summary>
        internal static string GetOid(PdfDigitalSignatureDigestAlgorithm v)
        {
            // GetOid and CreateHashAlgorithm cover the same four values, so an empty OID here goes
            // with a null hash from the other method.
            string ret = "";
            switch (v)
            {
                case PdfDigitalSignatureDigestAlgorithm.Sha1:
                    ret = "1.3.14.3.2.26";
                    break;
                case PdfDigitalSignatureDigestAlgorithm.Sha256:
                    ret = "2.16.840.1.101.3.4.2.1";
                    break;
                case PdfDigitalSignatureDigestAlgorithm.Sha384:
                    ret = "2.16.840.1.101.3.4.2.2";
                    break;
                case PdfDigitalSignatureDigestAlgorithm.Sha512:
                    ret = "2.16.840.1.101.3.4.2.3";
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Creates a new hash object for each call that the caller must dispose of; an unknown
        /// value returns null.
        /// </summary>
        internal static HashAlgorithm CreateHashAlgorithm(PdfDigitalSignatureDigestAlgorithm v)
        {
            HashAlgorithm ret = null;
            switch (v)
            {
                // A HashAlgorithm keeps running state across TransformBlock calls, so the fresh
                // instance built in each case gives each digest a clean start.
                case PdfDigitalSignatureDigestAlgorithm.Sha1:
                    ret = new SHA1CryptoServiceProvider();
                    break;
                case PdfDigitalSignatureDigestAlgorithm.Sha256:
                    ret = new SHA256CryptoServiceProvider();
                    break;
                case PdfDigitalSignatureDigestAlgorithm.Sha384:
                    ret = new SHA384CryptoServiceProvider();
                    break;
                case PdfDigitalSignatureDigestAlgorithm.Sha512:
                    ret = new SHA512CryptoServiceProvider();
                    break;
            }
            return ret;
        }

    }
}
