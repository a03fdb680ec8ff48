/*
 * Page-level graphics that keep two buffered streams besides the content stream. The prefix saves
 * the graphics state with q and sets up the page's visual coordinate space, and the suffix
 * restores it with Q. The prefix stays empty until SetClipRectangle is called, since the
 * constructor writes only the suffix.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	public class PdfPageGraphics : PdfGraphics
	{
		private PdfCosStream prefixStream;

		private PdfCosStream suffixStream;

		internal PdfCosStream PrefixStream => prefixStream;

		internal PdfCosStream SuffixStream => suffixStream;

		internal PdfPageGraphics(PdfPage page)
			: base(page)
		{
			prefixStream = new PdfCosStream();
			prefixStream.InternalStream = new PdfBlockStream();
			prefixStream.Buffered = true;
			suffixStream = new PdfCosStream();
			suffixStream.InternalStream = new PdfBlockStream();
			suffixStream.Buffered = true;
			TokenWriter.WriteText(suffixStream.InternalStream, " Q\n");
		}

		internal void SetClipRectangle(PdfStandardRectangle clipPath)
		{
			// The prefix is truncated first, so each call replaces the previous setup instead of
			// adding a second q.
			prefixStream.InternalStream.Position = 0L;
			prefixStream.InternalStream.SetLength(0L);
			TokenWriter.WriteText(prefixStream.InternalStream, " q\n");
			int rotation = (graphicsContainer as PdfPage).Rotation;
			GraphicsHelper.SetVisualCoordinateSpace(prefixStream.InternalStream, clipPath.LLX, clipPath.LLY, clipPath.URX, clipPath.URY, rotation);
		}

		/// <summary>
		/// Resets the page's ink flag, position and Graphics reference. It then clears the page's
		/// Contents array and leaves it holding one new empty buffered stream, which also becomes
		/// this object's ContentStream.
		/// </summary>
		internal override void Reset()
		{
			(graphicsContainer as PdfPage).HasInkAnnotations = false;
			(graphicsContainer as PdfPage).SetGraphicsPosition(PdfPageGraphicsPosition.UnderExistingPageContent);
			(graphicsContainer as PdfPage).Graphics = null;
			PdfCosArray contents = graphicsContainer.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
			contents.Clear();
			ContentStream = new PdfCosStream();
			ContentStream.InternalStream = new PdfBlockStream();
			ContentStream.Buffered = true;
			contents.Add(ContentStream);
		}
	}
}
