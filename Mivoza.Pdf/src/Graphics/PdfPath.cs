using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// A path built from subpaths of lines and curves, kept as PDF path operators; SVG path
	/// commands in absolute and relative form map onto it.
	/// </summary>
	public class PdfPath
	{
		private PdfBlockStream operators = new PdfBlockStream();
		private PdfPoint current = new PdfPoint(0, 0);
		private PdfPoint subpathStart = new PdfPoint(0, 0);
		private PdfPoint lastCubicControl;
		private PdfPoint lastQuadraticControl;
		private double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;

		/// <summary>The path operators.</summary>
		internal PdfStream Operators => operators;

		/// <summary>The current point.</summary>
		internal PdfPoint CurrentPoint => current;

		public void StartSubpath(double x, double y)
		{
			TokenWriter.WriteNumbers(operators, x, y);
			TokenWriter.WriteText(operators, "m\n");
			MoveTo(x, y);
			subpathStart = new PdfPoint(x, y);
		}

		/// <summary>Starts a subpath relative to the current point.</summary>
		internal void StartSubpathRelative(double dx, double dy)
		{
			StartSubpath(current.X + dx, current.Y + dy);
		}

		public void AddLineTo(double x, double y)
		{
			TokenWriter.WriteNumbers(operators, x, y);
			TokenWriter.WriteText(operators, "l\n");
			MoveTo(x, y);
		}

		/// <summary>Line relative to the current point.</summary>
		internal void AddLineToRelative(double dx, double dy)
		{
			AddLineTo(current.X + dx, current.Y + dy);
		}

		public void AddBezierTo(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			TokenWriter.WriteNumbers(operators, x1, y1, x2, y2, x3, y3);
			TokenWriter.WriteText(operators, "c\n");
			Include(x1, y1);
			Include(x2, y2);
			MoveTo(x3, y3);
			lastCubicControl = new PdfPoint(x2, y2);
		}

		/// <summary>Cubic curve relative to the current point.</summary>
		internal void AddBezierToRelative(double dx1, double dy1, double dx2, double dy2, double dx3, double dy3)
		{
			double x = current.X, y = current.Y;
			AddBezierTo(x + dx1, y + dy1, x + dx2, y + dy2, x + dx3, y + dy3);
		}

		/// <summary>Smooth cubic curve: the first control point mirrors the previous curve's second one.</summary>
		internal void AddSmoothBezierTo(double x2, double y2, double x3, double y3)
		{
			PdfPoint control = lastCubicControl != null ? new PdfPoint(2 * current.X - lastCubicControl.X, 2 * current.Y - lastCubicControl.Y) : new PdfPoint(current.X, current.Y);
			AddBezierTo(control.X, control.Y, x2, y2, x3, y3);
		}

		/// <summary>Smooth cubic curve relative to the current point.</summary>
		internal void AddSmoothBezierToRelative(double dx2, double dy2, double dx3, double dy3)
		{
			AddSmoothBezierTo(current.X + dx2, current.Y + dy2, current.X + dx3, current.Y + dy3);
		}

		/// <summary>Quadratic curve, drawn as the equivalent cubic.</summary>
		internal void AddQuadraticTo(double x1, double y1, double x, double y)
		{
			double x0 = current.X, y0 = current.Y;
			AddBezierTo(x0 + 2.0 / 3 * (x1 - x0), y0 + 2.0 / 3 * (y1 - y0), x + 2.0 / 3 * (x1 - x), y + 2.0 / 3 * (y1 - y), x, y);
			lastQuadraticControl = new PdfPoint(x1, y1);
		}

		/// <summary>Quadratic curve relative to the current point.</summary>
		internal void AddQuadraticToRelative(double dx1, double dy1, double dx, double dy)
		{
			AddQuadraticTo(current.X + dx1, current.Y + dy1, current.X + dx, current.Y + dy);
		}

		/// <summary>Smooth quadratic curve: the control point mirrors the previous one.</summary>
		internal void AddSmoothQuadraticTo(double x, double y)
		{
			PdfPoint control = lastQuadraticControl != null ? new PdfPoint(2 * current.X - lastQuadraticControl.X, 2 * current.Y - lastQuadraticControl.Y) : new PdfPoint(current.X, current.Y);
			AddQuadraticTo(control.X, control.Y, x, y);
		}

		/// <summary>Smooth quadratic curve relative to the current point.</summary>
		internal void AddSmoothQuadraticToRelative(double dx, double dy)
		{
			AddSmoothQuadraticTo(current.X + dx, current.Y + dy);
		}

		public void AddRectangle(double x, double y, double width, double height)
		{
			TokenWriter.WriteNumbers(operators, x, y, width, height);
			TokenWriter.WriteText(operators, "re\n");
			Include(x, y);
			Include(x + width, y + height);
			current = new PdfPoint(x, y);
			subpathStart = current;
		}

		/// <summary>
		/// Rectangle with elliptic corners of the given corner width and height (twice the radii).
		/// </summary>
		public void AddRoundRectangle(double x, double y, double width, double height, double cornerWidth, double cornerHeight)
		{
			double rx = Math.Min(cornerWidth / 2, width / 2);
			double ry = Math.Min(cornerHeight / 2, height / 2);
			const double k = 0.5522847498;
			StartSubpath(x + rx, y);
			AddLineTo(x + width - rx, y);
			AddBezierTo(x + width - rx + rx * k, y, x + width, y + ry - ry * k, x + width, y + ry);
			AddLineTo(x + width, y + height - ry);
			AddBezierTo(x + width, y + height - ry + ry * k, x + width - rx + rx * k, y + height, x + width - rx, y + height);
			AddLineTo(x + rx, y + height);
			AddBezierTo(x + rx - rx * k, y + height, x, y + height - ry + ry * k, x, y + height - ry);
			AddLineTo(x, y + ry);
			AddBezierTo(x, y + ry - ry * k, x + rx - rx * k, y, x + rx, y);
			CloseSubpath();
		}

		public void CloseSubpath()
		{
			TokenWriter.WriteText(operators, "h\n");
			current = subpathStart;
		}

		/// <summary>
		/// The bounding box of the points of the path.
		/// </summary>
		internal PdfVisualRectangle Bounds
		{
			get
			{
				if (minX > maxX)
				{
					return new PdfVisualRectangle(0, 0, 0, 0);
				}
				return new PdfVisualRectangle(minX, minY, maxX - minX, maxY - minY);
			}
		}

		private void MoveTo(double x, double y)
		{
			Include(x, y);
			current = new PdfPoint(x, y);
			lastCubicControl = null;
			lastQuadraticControl = null;
		}

		private void Include(double x, double y)
		{
			minX = Math.Min(minX, x);
			minY = Math.Min(minY, y);
			maxX = Math.Max(maxX, x);
			maxY = Math.Max(maxY, y);
		}
	}
}
