/*
 * A pen restricted to pattern colors, with a separate paint color that stroke writing requires for
 * uncolored tiling patterns.
 */
using System;

namespace Mivoza.Pdf.Graphics
{
	public class PdfPatternPen : PdfPen
	{
		private PdfColor uncoloredPatternPaintColor;

		public override PdfColor Color
		{
			get
			{
				return color;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Color", "Pattern color cannot be null.");
				}
				if (!(value is PdfPatternColor))
				{
					throw new ArgumentException("Only a pattern color can be used with a pattern pen.");
				}
				color = value;
			}
		}

		public PdfColor UncoloredPatternPaintColor
		{
			get
			{
				return uncoloredPatternPaintColor;
			}
			set
			{
				uncoloredPatternPaintColor = value;
			}
		}

		/// <summary>
		/// PdfPen's constructor assigns Color through the virtual property, so this class's
		/// pattern-only check also applies to the color passed here.
		/// </summary>
		public PdfPatternPen(PdfPatternColor color, double width)
			: base(color, width)
		{
		}
	}
}
