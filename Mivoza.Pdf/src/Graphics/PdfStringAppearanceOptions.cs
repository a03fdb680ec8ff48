/*
 * Groups the font, pen and brush used to draw a string.
 */
namespace Mivoza.Pdf.Graphics
{
	public class PdfStringAppearanceOptions
	{
		private PdfFont font;

		private PdfPen pen;

		private PdfBrush brush;

		public PdfFont Font
		{
			get
			{
				return font;
			}
			set
			{
				font = value;
			}
		}

		public PdfPen Pen
		{
			get
			{
				return pen;
			}
			set
			{
				pen = value;
			}
		}

		public PdfBrush Brush
		{
			get
			{
				return brush;
			}
			set
			{
				brush = value;
			}
		}

		/// <summary>
		/// By default strings are drawn with a black RGB brush and no pen; the font is left null.
		/// </summary>
		public PdfStringAppearanceOptions()
		{
			font = null;
			pen = null;
			brush = new PdfBrush(new PdfRgbColor(0, 0, 0));
		}

		/// <summary>
		/// Stores the given values as they are, nulls included; unlike the default constructor, no
		/// black brush is supplied.
		/// </summary>
		public PdfStringAppearanceOptions(PdfFont font, PdfPen pen, PdfBrush brush)
		{
			this.font = font;
			this.pen = pen;
			this.brush = brush;
		}
	}
}
