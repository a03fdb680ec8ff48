/*
 * Base class for a document that owns a PdfFile, created in the constructor, and writes it to a
 * stream. InitDocument fills a 16-byte id. All three Save overloads end in the virtual one, which
 * passes the file, that id, an optional security handler and a compression flag to
 * PdfFile.WriteFull.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.DigitalSignatures;

namespace Mivoza.Pdf
{
    public abstract class PdfDocument
    {
        protected PdfFile pdfFile;
        protected byte[] id;
        protected PdfSecurityHandler securityHandler;
        protected PdfDocumentSecurityStore documentSecurityStore;

        protected PdfDocument()
        {
            this.pdfFile = new PdfFile();
        }

        internal PdfFile PdfFile
        {
            get
            {
                return this.pdfFile;
            }
        }

        /// <summary>
        /// Each of the 16 bytes comes from Random.Next(256), so each lies in 0 to 255. This class
        /// sets id nowhere else, so Save passes null until this method has run.
        /// </summary>
        protected virtual void InitDocument(PdfFile file)
        {
            System.Random random = new System.Random();
            this.id = new byte[16];
            for (int i = 0; i < this.id.Length; i++)
            {
                this.id[i] = (byte)random.Next(256);
            }
        }

        protected virtual void UpdateFileAttachments()
        {
            
        }

        /// <summary>
        /// Saves with no security handler and no object compression.
        /// </summary>
        public void Save(Stream stream)
        {
            this.Save(stream, null);
        }

        public void Save(Stream stream, PdfSecurityHandler securityHandler)
        {
            this.Save(stream, securityHandler, false);
        }

        public virtual void Save(Stream stream, PdfSecurityHandler securityHandler, bool enableObjectCompression)
        {
            this.pdfFile.WriteFull(stream, this.id, securityHandler, enableObjectCompression);
        }
    }
}
