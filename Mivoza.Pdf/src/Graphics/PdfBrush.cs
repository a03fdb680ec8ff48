using System;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Fills areas with a solid color; a pattern color needs a pattern brush.
	/// </summary>
	public class PdfBrush
	{
		protected PdfColor color;

		public virtual PdfColor Color
		{
			get
			{
				return color;
			}
			set
			{
				if (value is PdfPatternColor)
				{
					throw new ArgumentException("A pattern color can be used only with a pattern brush.");
				}
				color = value;
			}
		}

		public PdfBrush(PdfColor color)
		{
			Color = color;
		}
	}
}
