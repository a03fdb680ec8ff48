using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.DigitalSignatures
{
    /// <summary>
    /// A signature to be computed when the document is saved: it owns the signature dictionary
    /// (/V of the field) with room reserved for /Contents and /ByteRange.
    /// </summary>
    public class PdfDigitalSignature : PdfBaseDigitalSignature
    {
        /// <summary>
        /// Builds the signature dictionary.
        /// </summary>
        internal virtual void CreateSignatureDictionary()
        {
            PdfCosDictionary dictionary = new PdfCosDictionary();
            dictionary[PdfNames.Type] = new PdfCosName("/Sig");
            dictionary[PdfNames.Filter] = new PdfCosName("/Adobe.PPKLite");
            dictionary[PdfNames.SubFilter] = new PdfCosName("/adbe.pkcs7.detached");
            dictionary[PdfNames.Contents] = new PdfCosString(new byte[0]);
            SignatureDictionary = new SignatureDictionary(dictionary, this);
        }

        /// <summary>
        /// Stamps the signing time (/M).
        /// </summary>
        internal virtual void SetSigningTime()
        {
            SignatureDictionary[PdfNames.M] = new PdfCosString(StringHelper.FormatPdfDate(DateTime.Now));
        }
    }

    /// <summary>
    /// A document time stamp (/SubFilter /ETSI.RFC3161).
    /// </summary>
    public class PdfDocumentTimeStamp : PdfDigitalSignature
    {
        internal override void CreateSignatureDictionary()
        {
            base.CreateSignatureDictionary();
            SignatureDictionary[PdfNames.Type] = new PdfCosName("/DocTimeStamp");
            SignatureDictionary[PdfNames.SubFilter] = new PdfCosName("/ETSI.RFC3161");
        }
    }

    /// <summary>
    /// A signature whose value is produced by the application.
    /// </summary>
    public class PdfCustomDigitalSignature : PdfDigitalSignature
    {
    }

    /// <summary>
    /// Event data of a CMS signature computation: the digest to sign and the signature returned.
    /// </summary>
    public class PdfComputeSignatureEventData
    {
        public byte[] Digest { get; internal set; }

        public byte[] Signature { get; set; }
    }

    /// <summary>
    /// Event data of an OCSP request: the URL and the response the application supplies.
    /// </summary>
    public class PdfOcspEventData
    {
        public string Url { get; internal set; }

        public byte[] OcspResponse { get; set; }
    }

    /// <summary>
    /// The document security store (/DSS): certificates, OCSP responses and CRLs for validation.
    /// </summary>
    public class PdfDocumentSecurityStore
    {
        private PdfCosDictionary dictionary;

        internal PdfDocumentSecurityStore(PdfCosDictionary dictionary)
        {
            this.dictionary = dictionary;
            Certificates = new PdfDocumentSecurityStoreItemCollection(Array("/Certs"));
            OcspResponses = new PdfDocumentSecurityStoreItemCollection(Array("/OCSPs"));
            Crls = new PdfDocumentSecurityStoreItemCollection(Array("/CRLs"));
        }

        public PdfDocumentSecurityStoreItemCollection Certificates { get; }

        public PdfDocumentSecurityStoreItemCollection OcspResponses { get; }

        public PdfDocumentSecurityStoreItemCollection Crls { get; }

        private PdfCosArray Array(string key)
        {
            PdfCosArray array = dictionary[key] as PdfCosArray;
            if (array == null)
            {
                array = new PdfCosArray();
                dictionary[key] = array;
            }
            return array;
        }
    }

    /// <summary>
    /// One entry of the security store: a stream holding a certificate, OCSP response or CRL.
    /// </summary>
    public class PdfDocumentSecurityStoreItem
    {
        private PdfCosStream stream;

        internal PdfDocumentSecurityStoreItem(PdfCosStream stream)
        {
            this.stream = stream;
        }

        public PdfDocumentSecurityStoreItem(byte[] data)
        {
            stream = new PdfCosStream();
            stream.Stream = data;
        }

        internal PdfCosStream CosStream => stream;

        /// <summary>The decoded data.</summary>
        public byte[] Data => stream != null && stream.DecodedStream != null ? stream.DecodedStream.ToArray() : new byte[0];
    }
}

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Reads the signed byte ranges of a saved file as one stream: pairs (offset, length) in order.
    /// </summary>
    internal class SignedRangesStream : Stream
    {
        private Stream source;
        private long[] ranges;
        private long position;
        private long length;

        internal SignedRangesStream(Stream source, long[] ranges)
        {
            this.source = source;
            this.ranges = ranges;
            for (int i = 1; i < ranges.Length; i += 2)
            {
                length += ranges[i];
            }
        }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length => length;
        public override long Position { get => position; set => throw new NotSupportedException(); }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int total = 0;
            long skipped = 0;
            for (int i = 0; i + 1 < ranges.Length && count > 0; i += 2)
            {
                long start = ranges[i], size = ranges[i + 1];
                if (position >= skipped + size)
                {
                    skipped += size;
                    continue;
                }
                long within = position - skipped;
                int take = (int)Math.Min(count, size - within);
                source.Position = start + within;
                int read = source.Read(buffer, offset, take);
                if (read <= 0)
                {
                    break;
                }
                total += read;
                offset += read;
                count -= read;
                position += read;
                skipped += size;
            }
            return total;
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
    }
}
