/*
 * Reads metadata from the document information dictionary on each call, with nothing cached. The
 * six text getters return the stored string for their key. The two date getters fetch a string and
 * hand it to StringHelper.ParseDate.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Read-only view of the document info dictionary; missing text entries come back as empty
    /// strings.
    /// </summary>
    public class PdfDocumentInformation
    {
        /// <summary>
        /// Held by reference, so each getter sees the dictionary as it is at the moment of the
        /// call.
        /// </summary>
        PdfCosDictionaryContainer infoDictionary;

        internal PdfDocumentInformation(PdfCosDictionaryContainer infoDictionary)
        {
            this.infoDictionary = infoDictionary;
        }


        public string Title
        {
            get
            {
                return this.infoDictionary.GetKeyValueAsString("/Title", "");
            }
        }

        public string Author
        {
            get
            {
                return this.infoDictionary.GetKeyValueAsString("/Author", "");
            }
        }

        public string Subject
        {
            get
            {
                return this.infoDictionary.GetKeyValueAsString("/Subject", "");
            }
        }

        public string Keywords
        {
            get
            {
                return this.infoDictionary.GetKeyValueAsString("/Keywords", "");
            }
        }

        public string Creator
        {
            get
            {
                return this.infoDictionary.GetKeyValueAsString("/Creator", "");
            }
        }

        public string Producer
        {
            get
            {
                return this.infoDictionary.GetKeyValueAsString("/Producer", "");
            }
        }

        public DateTime CreationDate
        {
            get
            {
                string str  = this.infoDictionary.GetKeyValueAsString("/CreationDate", "");
                // A missing or empty date gives DateTime.MinValue instead of an exception, so
                // callers must test for MinValue.
                if (str.Length == 0) return DateTime.MinValue; 

                // A non-empty value goes to ParseDate unchanged, so how a malformed date string
                // behaves depends on that helper.
                return StringHelper.ParseDate(str); 
            }
        }

        public DateTime ModifyDate
        {
            get
            {
                // The key read is /ModDate; as with CreationDate, a missing or empty value yields
                // DateTime.MinValue.
                string str = this.infoDictionary.GetKeyValueAsString("/ModDate", "");
                if (str.Length == 0) return DateTime.MinValue;

                return StringHelper.ParseDate(str);
            }
        }
    }
}
