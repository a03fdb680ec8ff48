/*
 * Rectangle given by its left and top edges plus a size. Left and Top are fixed at construction,
 * while Width and Height can be changed but never below zero.
 */
using System;
using System.Globalization;

namespace Mivoza.Pdf.Graphics
{
	public class PdfVisualRectangle
	{
		private double left;

		private double top;

		private double width;

		private double height;

		public double Left => left;

		public double Top => top;

		public double Width
		{
			get
			{
				return width;
			}
			set
			{
				if (value < 0.0)
				{
					throw new ArgumentOutOfRangeException("Width cannot be less than zero.");
				}
				width = value;
			}
		}

		public double Height
		{
			get
			{
				return height;
			}
			set
			{
				if (value < 0.0)
				{
					throw new ArgumentOutOfRangeException("Height cannot be less than zero.");
				}
				height = value;
			}
		}

		/// <summary>
		/// Width and height go through the property setters, so a negative size makes the
		/// constructor throw ArgumentOutOfRangeException.
		/// </summary>
		public PdfVisualRectangle(double left, double top, double width, double height)
		{
			this.left = left;
			this.top = top;
			Width = width;
			Height = height;
		}

		/// <summary>
		/// Invariant culture, up to six decimals.
		/// </summary>
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "[L:{0:0.######} T:{1:0.######} W:{2:0.######} H:{3:0.######}]", left, top, width, height);
		}
	}
}
