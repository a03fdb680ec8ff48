/*
 * Holds where and how a string is laid out: alignment, position, width, and whether long words are
 * forced to wrap. Height, Rotation and LineSpacingAdjustment have no setters and keep their zero
 * values.
 */
namespace Mivoza.Pdf.Graphics
{
	public class PdfStringLayoutOptions
	{
		private PdfStringHorizontalAlign horizontalAlign;

		private PdfStringVerticalAlign verticalAlign;

		private double x;

		private double y;

		private double width;

		private double height;

		private double rotation;

		private double lineSpacingAdjustment;

		private bool forceLongWordsWrap;

		public PdfStringHorizontalAlign HorizontalAlign
		{
			get
			{
				return horizontalAlign;
			}
			set
			{
				horizontalAlign = value;
			}
		}

		public PdfStringVerticalAlign VerticalAlign
		{
			get
			{
				return verticalAlign;
			}
			set
			{
				verticalAlign = value;
			}
		}

		public double X
		{
			get
			{
				return x;
			}
			set
			{
				x = value;
			}
		}

		public double Y
		{
			get
			{
				return y;
			}
			set
			{
				y = value;
			}
		}

		public double Width
		{
			get
			{
				return width;
			}
			set
			{
				width = value;
			}
		}

		public double Height => height;

		public double Rotation => rotation;

		public double LineSpacingAdjustment => lineSpacingAdjustment;

		public bool ForceLongWordsWrap
		{
			get
			{
				return forceLongWordsWrap;
			}
			set
			{
				forceLongWordsWrap = value;
			}
		}

		/// <summary>
		/// Defaults to top-left alignment at the origin, with zero width and height and no forced
		/// wrapping of long words.
		/// </summary>
		public PdfStringLayoutOptions()
		{
			horizontalAlign = PdfStringHorizontalAlign.Left;
			verticalAlign = PdfStringVerticalAlign.Top;
			x = 0.0;
			y = 0.0;
			width = 0.0;
			height = 0.0;
			rotation = 0.0;
			forceLongWordsWrap = false;
		}
	}
}
