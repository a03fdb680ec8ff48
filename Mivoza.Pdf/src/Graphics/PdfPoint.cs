/*
 * Mutable point with X and Y coordinates; PdfMatrix.TransformPointInPlace changes an instance
 * directly.
 */
using System.Globalization;

namespace Mivoza.Pdf.Graphics
{
	public class PdfPoint
	{
		internal double xCoordinate;

		internal double yCoordinate;

		public double X
		{
			get
			{
				return xCoordinate;
			}
			set
			{
				xCoordinate = value;
			}
		}

		public double Y
		{
			get
			{
				return yCoordinate;
			}
			set
			{
				yCoordinate = value;
			}
		}

		public PdfPoint()
		{
			xCoordinate = 0.0;
			yCoordinate = 0.0;
		}

		public PdfPoint(double x, double y)
		{
			xCoordinate = x;
			yCoordinate = y;
		}

		/// <summary>
		/// Invariant culture with up to eight decimals and no trailing zeros, e.g. (1.5, 2) gives
		/// "X: 1.5; Y: 2".
		/// </summary>
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "X: {0:0.########}; Y: {1:0.########}", xCoordinate, yCoordinate);
		}
	}
}
