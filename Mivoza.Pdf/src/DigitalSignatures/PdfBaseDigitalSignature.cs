/*
 * Holds the state that signature objects share: a SignatureDictionary that supplies the Location,
 * Reason and ContactInfo strings and the Contents and ByteRange positions, plus a certificate
 * field and a contents length that derived classes fill in. Two virtual hooks let a derived class
 * produce signature bytes over a SignedRangesStream and choose how much space to reserve for
 * Contents. The base versions return null and 4096.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.DigitalSignatures.Asn1;

namespace Mivoza.Pdf.DigitalSignatures
{
    /// <summary>                                                                                              
    /// Represents base digital signature.                                                                     
    /// </summary>
    public abstract class PdfBaseDigitalSignature
    {
        #region fields
        /// <summary>
        /// Every accessor below except Certificate and ContentsLength reads through this
        /// dictionary, so it must be assigned before they are used.
        /// </summary>
        SignatureDictionary m_signatureDictionary;

        protected X509Certificate2 certificate;
        /// <summary>
        /// Starts at 4, and nothing in this class writes it, so only derived classes change it.
        /// </summary>
        protected int contentsLength = 4;
        #endregion

        #region constructors + destructors
        protected PdfBaseDigitalSignature() { }
        #endregion

        internal SignatureDictionary SignatureDictionary
        {
            get { return m_signatureDictionary; }
            set { m_signatureDictionary = value; }
        }

        /// <summary>                                                                                          
        /// Returns a location in which current signature is signed.                                           
        /// </summary>
        public string Location
        {
            // An absent /Location entry yields the empty string, never null; Reason and
            // ContactInfo follow the same rule.
            get { return m_signatureDictionary.GetKeyValueAsString(PdfNames.Location, ""); }
        }

        /// <summary>
        /// Returns a reason in which current signature is signed.
        /// </summary>
        public string Reason
        {
            get { return m_signatureDictionary.GetKeyValueAsString(PdfNames.Reason, ""); }
        }

        /// <summary>
        /// Returns a contact info in which current signature is signed.
        /// </summary>
        public string ContactInfo
        {
            get { return m_signatureDictionary.GetKeyValueAsString(PdfNames.ContactInfo, ""); }
        }

        /// <summary>
        /// Returns an X.509 certificate used in digital signature processing.
        /// </summary>
        public virtual X509Certificate2 Certificate
        {
            get { return certificate; }
        }

        internal int ContentsLength
        {
            get { return contentsLength; }
        }

        internal long ContentsStart
        {
            get { return m_signatureDictionary.ContentsStart; }
        }

        internal long ContentsEnd
        {
            get { return m_signatureDictionary.ContentsEnd; }
        }
        internal long ByteRangePosition
        {
            get { return m_signatureDictionary.ByteRangePosition; }
        }

        /// <summary>
        /// The base returns null, and PdfComputedDigitalSignature does not override it, so an
        /// already signed signature produces no new bytes.
        /// </summary>
        internal virtual byte[] ComputeSignatureData(SignedRangesStream signedData)
        {
            return null;
        }

        internal virtual int GetReservedContentsLength()
        {
            // 4096 is the base reservation; a derived class may override this to reserve a
            // different amount.
            return 0x1000;
        }
    }
}
