/*
 * Describes stroke settings: color, width, line join and cap, and an optional dash pattern with
 * its offset. A new pen is solid, with miter joins and flat caps. PdfGraphicsState writes only the
 * settings that differ from the current stroke state.
 */
using System;

namespace Mivoza.Pdf.Graphics
{
	public class PdfPen
	{
		protected PdfColor color;

		private double width;

		private PdfLineJoin lineJoin;

		private PdfLineCap lineCap;

		private double dashOffset;

		private double[] dashPattern;

		public virtual PdfColor Color
		{
			get
			{
				return color;
			}
			set
			{
				// Pattern colors are rejected here and must go through PdfPatternPen. Null is
				// accepted, and a null color leaves the stroke color unwritten.
				if (value is PdfPatternColor)
				{
					throw new ArgumentException("A pattern color can be used only with a pattern pen.");
				}
				color = value;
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

		public PdfLineJoin LineJoin
		{
			get
			{
				return lineJoin;
			}
			set
			{
				lineJoin = value;
			}
		}

		public PdfLineCap LineCap
		{
			get
			{
				return lineCap;
			}
			set
			{
				lineCap = value;
			}
		}

		public double DashOffset
		{
			get
			{
				return dashOffset;
			}
			set
			{
				dashOffset = value;
			}
		}

		public double[] DashPattern
		{
			get
			{
				return dashPattern;
			}
			set
			{
				dashPattern = value;
				// Clearing the pattern also zeroes the offset, so a solid line carries no leftover
				// phase.
				if (dashPattern == null)
				{
					dashOffset = 0.0;
				}
			}
		}

		public PdfPen(PdfColor color, double width)
		{
			Color = color;
			Width = width;
			LineJoin = PdfLineJoin.Miter;
			LineCap = PdfLineCap.Flat;
			DashOffset = 0.0;
			DashPattern = null;
		}
	}
}
