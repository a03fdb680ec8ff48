/*
 * Reads an existing signature back out of its signature dictionary and recovers the signer's
 * certificate. The /Contents hex string is turned into bytes and parsed into ASN.1 objects. The
 * first object is then walked as a CMS ContentInfo down to its single SignerInfo. The serial
 * number in the signer identifier is matched against the certificates embedded in SignedData, and
 * the match is loaded as an X509Certificate2 and cached in the inherited certificate field. The
 * shape checks along the way return null on a mismatch.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.DigitalSignatures.Asn1;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.DigitalSignatures
{
    /// <summary>
    /// Represents an already signed and computed digital signature.
    /// </summary>
    public class PdfComputedDigitalSignature : PdfBaseDigitalSignature
    {
        internal PdfComputedDigitalSignature(PdfCosDictionary signatureReference)
        {
            this.SignatureDictionary = new SignatureDictionary(signatureReference, this);
            // Reset so that loading an already signed field does not by itself count as a
            // modification of the dictionary.
            this.SignatureDictionary.IsModified = false;
        }

        /// <summary>
        /// Returns an X.509 certificate used in digital signature processing.
        /// </summary>
        public override X509Certificate2 Certificate
        {
            get
            {
                // Decoding is lazy and runs on first access; if it yields null, the field stays
                // null and the next access decodes again.
                if (certificate == null)
                {
                    Asn1Object[] asn1InDER = DecodeSignature();
                    certificate = GetSignerCertificate(asn1InDER);
                }

                return certificate;
            }
        }

        /// <summary>
        /// Returns digital signature data in hexadecimal string format.
        /// </summary>
        public string GetRawSignatureData()
        {
            string sigData = null;

            // Only a raw string value is used; any other object type under /Contents, or no entry,
            // gives null. GetSignatureData expects the angle-bracketed hex form here.
            PdfCosRawString pdfCosByteString = SignatureDictionary[PdfNames.Contents] as PdfCosRawString;
            if (pdfCosByteString != null)
            {
                sigData = pdfCosByteString.Value;
            }

            return sigData;
        }

        /// <summary>
        /// Returns digital signature data as byte array.
        /// </summary>
        public byte[] GetSignatureData()
        {
            byte[] sig = null;

            String enco = GetRawSignatureData();
            if (enco != null)
            {
                // Only the bracketed hex form is decoded; other text returns null. Example:
                // "<3A0F>" becomes the inner "3A0F" and the bytes 0x3A, 0x0F, while for "<ABC>"
                // the length 3 halves to 1, so the trailing C is dropped.
                if (enco.StartsWith("<") && enco.EndsWith(">"))
                {
                    enco = enco.Substring(1, enco.Length - 2);
                    sig = new byte[enco.Length / 2];
                    byte rv = 0;
                    for (int i = 0; i < sig.Length; i++)
                    {
                        // A pair that fails to parse leaves rv at 0, so that byte becomes 0 and
                        // the decode carries on.
                        bool parse = byte.TryParse(enco.Substring(2 * i, 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out rv);
                        sig[i] = rv;
                    }
                }
            }
            return sig;
        }

        /// <summary>
        /// Decodes the signature blob into an array of Asn1 objects which represents the encoded signature.
        /// </summary>
        /// <returns>An array of Asn1 objects</returns>
        public Asn1Object[] DecodeSignature()
        {
            Asn1Object[] asn1Seq = null;
            byte[] sig = GetSignatureData();
            if (sig != null)
            {
                // Tokens are parsed first and then turned into object trees; the returned array
                // holds the top-level objects in order.
                List<Asn1ParserToken> tlvList = Asn1Parser.ParseTokens(sig, 999);
                List<Asn1Object> asn1List = new List<Asn1Object>();
                Asn1Parser.CreateObjects(tlvList, asn1List);
                asn1Seq = asn1List.ToArray();
            }
            return asn1Seq;
        }

        private X509Certificate2 GetSignerCertificate(Asn1Object[] asn1Objects)
        {
            // Only the first top-level object is examined, as the ContentInfo.
            if (asn1Objects == null || asn1Objects.Length == 0)
            {
                return null;
            }

            return FindSignerCertificate(asn1Objects[0] as Asn1Sequence);
        }

        private Asn1Sequence GetSignerInfo(Asn1Sequence asn1ContentInfo, out Asn1Sequence asn1Signed)
        {
            asn1Signed = null;

            if (asn1ContentInfo == null || asn1ContentInfo.Count == 0)
            {
                return null;
            }

            Asn1ObjectIdentifier contentType = asn1ContentInfo[0] as Asn1ObjectIdentifier;
            if (contentType == null)
            {
                return null;
            }

            // 1.2.840.113549.1.7.2 is the CMS signed-data content type; any other content type is
            // rejected.
            if (contentType.Value != "1.2.840.113549.1.7.2") //Cryptographic Message Syntax
            {
                return null;
            }

            // The content must be the explicit [0] wrapper around SignedData.
            Asn1ContextSpecificSequence asn1Content = asn1ContentInfo[1] as Asn1ContextSpecificSequence;
            if (asn1Content == null || asn1Content.TagNumber != 0)
            {
                return null;
            }

            asn1Signed = asn1Content[0] as Asn1Sequence;
            // SignedData holds version, digest algorithms and encapsulated content, then optional
            // parts, then signer infos last. Fewer than four elements cannot hold the certificate
            // set that is read from index 3 below.
            if (asn1Signed == null || asn1Signed.Count < 4)
            {
                return null;
            }

            Asn1Set asn1SignerInfos = asn1Signed[asn1Signed.Count - 1] as Asn1Set;
            // Exactly one SignerInfo is accepted; a signature with several signers returns null.
            if (asn1SignerInfos == null || asn1SignerInfos.Count != 1)
            {
                return null;
            }

            Asn1Sequence asn1SignerInfo = asn1SignerInfos[0] as Asn1Sequence;
            // A SignerInfo has five required elements plus optional signed [0] and unsigned [1]
            // attributes, which gives 5 to 7.
            if (asn1SignerInfo == null || (asn1SignerInfo.Count < 5 || asn1SignerInfo.Count > 7))
            {
                return null;
            }

            return asn1SignerInfo;
        }

        private X509Certificate2 FindSignerCertificate(Asn1Sequence asn1ContentInfo)
        {
            X509Certificate2 certificate = null;

            Asn1Sequence asn1Signed;
            Asn1Sequence asn1SignerInfo = GetSignerInfo(asn1ContentInfo, out asn1Signed);
            if (asn1SignerInfo == null) return null;

            Asn1Integer sid;
            // A context-tagged signer identifier (the subject-key-identifier form) returns null
            // whatever its tag; only the issuer-and-serial-number sequence continues.
            Asn1ContextSpecificSequence asn1Sid = asn1SignerInfo[1] as Asn1ContextSpecificSequence;
            if (asn1Sid != null)
            {
                if (asn1Sid.TagNumber != 0)
                {
                    return null;
                }

                return null;
            }
            else
            {
                Asn1Sequence asn1SidSeq = asn1SignerInfo[1] as Asn1Sequence;
                if (asn1SidSeq == null || asn1SidSeq.Count != 2)
                {
                    return null;
                }

                // Element 1 of issuer-and-serial-number is the serial number used for matching.
                sid = asn1SidSeq[1] as Asn1Integer;
                if (sid == null)
                {
                    return null;
                }
            }

            // Index 3 is read as the [0] certificates set; if it is absent or tagged otherwise, no
            // certificate is found.
            Asn1ContextSpecificSequence asn1Certificates = asn1Signed[3] as Asn1ContextSpecificSequence;
            if (asn1Certificates == null || asn1Certificates.TagNumber != 0)
            {
                return null;
            }

            for (int i = 0; i < asn1Certificates.Count; i++)
            {
                Asn1Sequence asn1Certificate = asn1Certificates[i] as Asn1Sequence;
                if (asn1Certificate == null)
                {
                    continue;
                }

                if (asn1Certificate.Count <= 0)
                {
                    continue;
                }

                Asn1Sequence asn1TbsCertificate = asn1Certificate[0] as Asn1Sequence;
                if (asn1TbsCertificate == null)
                {
                    continue;
                }

                // Index 1 of TBSCertificate is taken as the serial number, which holds when the
                // explicit version field occupies index 0.
                Asn1Integer serialNumber = asn1TbsCertificate[1] as Asn1Integer;
                if (serialNumber == null)
                {
                    continue;
                }

                // Only serial numbers are compared. The first certificate that matches is
                // re-encoded to DER and loaded, and the search stops.
                if (sid.Equals(serialNumber))
                {
                    certificate = new X509Certificate2(asn1Certificate.GetDerEncoded());
                    break;
                }
            }

            return certificate;
        }
    }
}
