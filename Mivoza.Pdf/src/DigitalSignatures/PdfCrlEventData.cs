using System;
using System.Security.Cryptography;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.DigitalSignatures
{
    /// <summary>
    /// Represents data related to OnGetCrlResponse event.
    /// </summary>
    public class PdfCrlEventData
    {
        #region fields
        String m_url;
        Byte[] m_crlResponse;
        #endregion

        #region constructors + destructors
        /// <summary>
        /// Holds the URL of a CRL request; the response stays null until it is set.
        /// </summary>
        internal PdfCrlEventData(String url)
        {
            m_url = url;
        }
        #endregion

        /// <summary>
        /// Gets CRL server response.
        /// </summary>
        public byte[] CrlResponse
        {
            get { return m_crlResponse; }
        }
    }
}
