/*
 * Holds a 2D affine transform as six values, mapping a point (x, y) to (m11*x + m21*y + tx, m12*x
 * + m22*y + ty). Multiply composes another matrix into this one in place. Translate, Rotate and
 * Scale each build a simple matrix and compose it in the default prepend order. The Transform
 * methods apply the result to points or rectangles.
 */
using System;
using System.ComponentModel;

namespace Mivoza.Pdf.Graphics
{
	public class PdfMatrix
	{
		private double m11;

		private double m12;

		private double m21;

		private double m22;

		private double tx;

		private double ty;

		public double M11 => m11;

		public double M12 => m12;

		public double M21 => m21;

		public double M22 => m22;

		public double TX => tx;

		public double TY => ty;

		public PdfMatrix()
		{
			m11 = 1.0;
			m12 = 0.0;
			m21 = 0.0;
			m22 = 1.0;
			tx = 0.0;
			ty = 0.0;
		}

		public PdfMatrix(double m11, double m12, double m21, double m22, double tx, double ty)
		{
			this.m11 = m11;
			this.m12 = m12;
			this.m21 = m21;
			this.m22 = m22;
			this.tx = tx;
			this.ty = ty;
		}

		/// <summary>
		/// A null source leaves the identity set by the chained constructor.
		/// </summary>
		public PdfMatrix(PdfMatrix matrix)
			: this()
		{
			if (matrix != null)
			{
				m11 = matrix.M11;
				m12 = matrix.M12;
				m21 = matrix.M21;
				m22 = matrix.M22;
				tx = matrix.TX;
				ty = matrix.TY;
			}
		}

		public void Multiply(PdfMatrix matrix)
		{
			Multiply(matrix, append: false);
		}

		/// <summary>
		/// Without append, the given matrix is applied to points before this one, so a later
		/// translation is scaled too: Scale(2, 2) then Translate(10, 20) gives tx 20 and ty 40.
		/// With append, the given matrix is applied after this one. All six results are computed
		/// before any field is written, because each formula reads the old values.
		/// </summary>
		public void Multiply(PdfMatrix matrix, bool append)
		{
			double newM11;
			double newM12;
			double newTx;
			double newM21;
			double newM22;
			double newTy;
			if (!append)
			{
				newM11 = m11 * matrix.m11 + m21 * matrix.m12;
				newM12 = m12 * matrix.m11 + m22 * matrix.m12;
				newTx = m11 * matrix.tx + m21 * matrix.ty + tx;
				newM21 = m11 * matrix.m21 + m21 * matrix.m22;
				newM22 = m12 * matrix.m21 + m22 * matrix.m22;
				newTy = m12 * matrix.tx + m22 * matrix.ty + ty;
			}
			else
			{
				newM11 = m11 * matrix.m11 + m12 * matrix.m21;
				newM12 = m11 * matrix.m12 + m12 * matrix.m22;
				newM21 = m21 * matrix.m11 + m22 * matrix.m21;
				newM22 = m21 * matrix.m12 + m22 * matrix.m22;
				newTx = tx * matrix.m11 + ty * matrix.m21 + matrix.tx;
				newTy = tx * matrix.m12 + ty * matrix.m22 + matrix.ty;
			}
			m11 = newM11;
			m12 = newM12;
			m21 = newM21;
			m22 = newM22;
			tx = newTx;
			ty = newTy;
		}

		public void Translate(double tx, double ty)
		{
			Multiply(new PdfMatrix(1.0, 0.0, 0.0, 1.0, tx, ty));
		}

		/// <summary>
		/// Angle is in degrees; with y pointing up, 90 turns (1, 0) into (0, 1), which is
		/// counterclockwise.
		/// </summary>
		public void Rotate(double angle)
		{
			double cos = Math.Cos(Math.PI * angle / 180.0);
			double sin = Math.Sin(Math.PI * angle / 180.0);
			Multiply(new PdfMatrix(cos, sin, 0.0 - sin, cos, 0.0, 0.0));
		}

		public void Scale(double sx, double sy)
		{
			Multiply(new PdfMatrix(sx, 0.0, 0.0, sy, 0.0, 0.0));
		}

		/// <summary>
		/// Works in place on x,y pairs; a trailing odd element is left unchanged and an empty array
		/// does nothing.
		/// </summary>
		public void TransformPoints(double[] points)
		{
			for (int i = 0; i < points.Length - 1; i += 2)
			{
				double x = m11 * points[i] + m21 * points[i + 1] + tx;
				double y = m12 * points[i] + m22 * points[i + 1] + ty;
				points[i] = x;
				points[i + 1] = y;
			}
		}

		public PdfPoint TransformPoint(double x, double y)
		{
			PdfPoint point = new PdfPoint(x, y);
			TransformPointInPlace(point);
			return point;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public double[] TransformRectangle(double x1, double y1, double x2, double y2)
		{
			double[] result = new double[4]
			{
				x1,
				y1,
				x2,
				y2
			};
			if (x1 > x2)
			{
				return result;
			}
			PdfPoint lowerLeft = TransformPoint(x1, y1);
			PdfPoint upperLeft = TransformPoint(x1, y2);
			PdfPoint upperRight = TransformPoint(x2, y2);
			PdfPoint lowerRight = TransformPoint(x2, y1);
			result[0] = Math.Min(Math.Min(lowerLeft.X, upperLeft.X), Math.Min(upperRight.X, lowerRight.X));
			result[1] = Math.Min(Math.Min(lowerLeft.Y, upperLeft.Y), Math.Min(upperRight.Y, lowerRight.Y));
			result[2] = Math.Max(Math.Max(lowerLeft.X, upperLeft.X), Math.Max(upperRight.X, lowerRight.X));
			result[3] = Math.Max(Math.Max(lowerLeft.Y, upperLeft.Y), Math.Max(upperRight.Y, lowerRight.Y));
			return result;
		}

		/// <summary>
		/// Overwrites the point's coordinates; TransformPoint calls this on a fresh point, so the
		/// caller's values are kept.
		/// </summary>
		internal void TransformPointInPlace(PdfPoint p)
		{
			double x = m11 * p.X + m21 * p.Y + tx;
			double y = m12 * p.X + m22 * p.Y + ty;
			p.X = x;
			p.Y = y;
		}
	}
}
