/*
 * A brush restricted to pattern colors, carrying a separate paint color that fill writing requires
 * when the pattern is an uncolored tiling pattern.
 */
using System;

namespace Mivoza.Pdf.Graphics
{
	public class PdfPatternBrush : PdfBrush
	{
		private PdfColor uncoloredPatternPaintColor;

		public override PdfColor Color
		{
			get
			{
				return color;
			}
			// Rejects null and any non-pattern color, so a pattern brush never holds an ordinary
			// color.
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Color", "Pattern color cannot be null.");
				}
				if (!(value is PdfPatternColor))
				{
					throw new ArgumentException("Only a pattern color can be used with a pattern brush.");
				}
				color = value;
			}
		}

		public PdfColor UncoloredPatternPaintColor { get => uncoloredPatternPaintColor; set => uncoloredPatternPaintColor = value; }

		public PdfPatternBrush(PdfPatternColor color)
			: base(color)
		{
		}
	}
}
