using System.IO;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Actions
{
    /// <summary>Represents the JavaScript action.</summary>
    public class PdfJavaScriptAction : PdfAction
    {
        internal PdfJavaScriptAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {
            // A /JS stream is kept as is. A /JS in any other form is replaced by a stream and
            // written back, so later reads see only the stream form. An empty script gives an
            // empty stream.
            var cosStream = cosAction[PdfNames.JS] as PdfCosStream;
            if (cosStream == null)
            {
                cosStream = new PdfCosStream();

                var stringContents = cosAction.GetKeyValueAsString("/JS", string.Empty);

                if (stringContents != string.Empty)
                {
                    // UTF-16BE with a leading byte order mark, so "abc" becomes 2 + 6 = 8 bytes.
                    byte[] streamBytes = Encoding.BigEndianUnicode.GetBytes("\uFEFF" + stringContents);
                    // Above 64 bytes, meaning 32 or more UTF-16 units after the mark, the bytes go
                    // through Deflate and the stream is marked FlateDecode. Smaller scripts are
                    // stored raw.
                    if (streamBytes.Length > 64)
                    {
                        cosStream.InternalStream = StreamFilters.Deflate(new MemoryStream(streamBytes));
                        cosStream[PdfNames.Filter] = PdfNames.FlateDecode;
                    }
                    else
                    {
                        cosStream.Stream = streamBytes;
                    }
                }

                cosAction[PdfNames.JS] = cosStream;
            }
        }
    }
}
