using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard
{
	internal class GraphicsHelper
	{
		
		/// <summary>
		/// Rotates the point (x, y) about the pivot (pivotX, pivotY)
		/// by rotation degrees, with y growing downward. The angle is measured as pivotY - y,
		/// and the result subtracts the sine. Example: pivot (0,0), point (10,0), 90 degrees gives
		/// distance 10 and a result of (0,-10). A point on the pivot has distance 0 and comes back
		/// unchanged.
		/// </summary>
		internal static void RotatePoint(double pivotX, double pivotY, double x, double y, double rotation, out double rotatedX, out double rotatedY)
		{
			rotatedX = x;
			rotatedY = y;
			double distance = Math.Sqrt((x - pivotX) * (x - pivotX) + (y - pivotY) * (y - pivotY));
			double angle = Math.Atan2(pivotY - y, x - pivotX) * 180.0 / Math.PI;
			angle += rotation;
			rotatedX = pivotX + distance * Math.Cos(angle * Math.PI / 180.0);
			rotatedY = pivotY - distance * Math.Sin(angle * Math.PI / 180.0);
		}
		
		/// <summary>
		/// Builds the six-number matrix that undoes a page rotation for the box [x0 y0 x1 y1] in
		/// box. Only 0, 90, 180 and 270 are recognised; any other value returns null, so
		/// callers must handle that. Example: 90 with box [0 0 612 792] gives 0 1 -1 0 792 0.
		/// </summary>
		internal static double[] GetUnrotationMatrix(double[] box, int rotation)
		{
			double[] matrix = null;
			switch (rotation)
			{
			case 0:
				matrix = new double[]
				{
					1.0,
					0.0,
					0.0,
					1.0,
					-box[0],
					-box[1]
				};
				break;
			case 90:
				matrix = new double[]
				{
					0.0,
					1.0,
					-1.0,
					0.0,
					box[3],
					-box[0]
				};
				break;
			case 180:
				matrix = new double[]
				{
					-1.0,
					0.0,
					0.0,
					-1.0,
					box[2],
					box[3]
				};
				break;
			case 270:
				matrix = new double[]
				{
					0.0,
					-1.0,
					1.0,
					0.0,
					-box[1],
					box[2]
				};
				break;
			}
			return matrix;
		}
		
		/// <summary>
		/// Approximates an elliptical arc inside the box (x, y, width,
		/// height) with cubic Bezier segments. The arc starts at startDegrees degrees and
		/// sweeps sweepDegrees degrees. Each segment fills 8 slots: start x,y, two control points, end
		/// x,y. Y is mirrored for y-down space.
		/// </summary>
		internal static double[] GetArcBezierPoints(double x, double y, double width, double height, double startDegrees, double sweepDegrees)
		{
			double sweep;
			int segments;
			// No segment may span more than 90 degrees, because the control-point formula loses
			// accuracy past a quarter turn. Example: a 200 degree sweep becomes 3 segments of
			// 66.67 degrees.
			if (Math.Abs(sweepDegrees) <= 90.0)
			{
				sweep = sweepDegrees;
				segments = 1;
			}
			else
			{
				segments = (int)Math.Ceiling(Math.Abs(sweepDegrees) / 90.0);
				sweep = sweepDegrees / segments;
			}
			double[] points = new double[segments * 8];
			double radiusX = width / 2.0;
			double radiusY = height / 2.0;
			double halfAngle = sweep * Math.PI / 360.0;
			// This is the control-handle length for one segment as a fraction of the radius,
			// 4/3·tan(sweep/4). Example: a 90 degree segment gives halfAngle 45 degrees and kappa
			// ≈ 0.5523. Abs keeps it positive, so the sign branch below picks the handle
			// direction.
			double kappa = Math.Abs(1.3333333333333333 * (1.0 - Math.Cos(halfAngle)) / Math.Sin(halfAngle));
			for (int i = 0; i < segments; i++)
			{
				double centerX = x + width / 2.0;
				double centerY = y + height / 2.0;
				double startAngle = (startDegrees + i * sweep) * Math.PI / 180.0;
				double endAngle = (startDegrees + (i + 1) * sweep) * Math.PI / 180.0;
				double cosStart = Math.Cos(startAngle);
				double cosEnd = Math.Cos(endAngle);
				double sinStart = Math.Sin(startAngle);
				double sinEnd = Math.Sin(endAngle);
				// For a negative sweep the arc runs clockwise, so the handles point the opposite
				// way along the tangent.
				if (sweep > 0.0)
				{
					points[8 * i] = centerX + radiusX * cosStart;
					points[8 * i + 1] = centerY - radiusY * sinStart;
					points[8 * i + 2] = centerX + radiusX * (cosStart - kappa * sinStart);
					points[8 * i + 3] = centerY - radiusY * (sinStart + kappa * cosStart);
					points[8 * i + 4] = centerX + radiusX * (cosEnd + kappa * sinEnd);
					points[8 * i + 5] = centerY - radiusY * (sinEnd - kappa * cosEnd);
					points[8 * i + 6] = centerX + radiusX * cosEnd;
					points[8 * i + 7] = centerY - radiusY * sinEnd;
				}
				else
				{
					points[8 * i] = centerX + radiusX * cosStart;
					points[8 * i + 1] = centerY - radiusY * sinStart;
					points[8 * i + 2] = centerX + radiusX * (cosStart + kappa * sinStart);
					points[8 * i + 3] = centerY - radiusY * (sinStart - kappa * cosStart);
					points[8 * i + 4] = centerX + radiusX * (cosEnd - kappa * sinEnd);
					points[8 * i + 5] = centerY - radiusY * (sinEnd + kappa * cosEnd);
					points[8 * i + 6] = centerX + radiusX * cosEnd;
					points[8 * i + 7] = centerY - radiusY * sinEnd;
				}
			}
			return points;
		}
		
		/// <summary>
		/// Sets up a y-down drawing space for a page rotated by rotation degrees. The translation
		/// moves the origin to the corner that becomes top-left after rotation. The y flip then
		/// makes y grow downward. Only 0, 90, 180, 270 and -90 emit anything; other values write
		/// nothing.
		/// </summary>
		internal static void SetVisualCoordinateSpace(Stream stream, double llx, double lly, double urx, double ury, int rotation)
		{
			if (rotation == 0)
			{
				TokenWriter.WriteText(stream, "1 0 0 1 ");
				TokenWriter.WriteNumbers(stream, new double[]
				{
					llx,
					ury
				});
				TokenWriter.WriteText(stream, "cm\n");
				TokenWriter.WriteText(stream, "1 0 0 -1 0 0 cm\n");
			}
			if (rotation == 90)
			{
				TokenWriter.WriteText(stream, "1 0 0 1 ");
				TokenWriter.WriteNumbers(stream, new double[]
				{
					llx,
					lly
				});
				TokenWriter.WriteText(stream, "cm\n");
				TokenWriter.WriteText(stream, "0 1 -1 0 0 0 cm\n");
				TokenWriter.WriteText(stream, "1 0 0 -1 0 0 cm\n");
			}
			if (rotation == 180)
			{
				TokenWriter.WriteText(stream, "1 0 0 1 ");
				TokenWriter.WriteNumbers(stream, new double[]
				{
					urx,
					lly
				});
				TokenWriter.WriteText(stream, "cm\n");
				// At 180 the translation already lands on the far corner, so a single x mirror
				// gives the y-down orientation.
				TokenWriter.WriteText(stream, "-1 0 0 1 0 0 cm\n");
			}
			if (rotation == 270 || rotation == -90)
			{
				TokenWriter.WriteText(stream, "1 0 0 1 ");
				TokenWriter.WriteNumbers(stream, new double[]
				{
					urx,
					ury
				});
				TokenWriter.WriteText(stream, "cm\n");
				TokenWriter.WriteText(stream, "0 -1 1 0 0 0 cm\n");
				TokenWriter.WriteText(stream, "1 0 0 -1 0 0 cm\n");
			}
		}
		
		internal static void SetLineWidth(Stream stream, double width)
		{
			TokenWriter.WriteNumbers(stream, new double[]
			{
				width
			});
			TokenWriter.WriteText(stream, "w\n");
		}
		
		internal static void SetLineCap(Stream stream, int lineCap)
		{
			TokenWriter.WriteNumbers(stream, new double[]
			{
				lineCap
			});
			TokenWriter.WriteText(stream, "J\n");
		}
		
		internal static void SetLineJoin(Stream stream, int lineJoin)
		{
			TokenWriter.WriteNumbers(stream, new double[]
			{
				lineJoin
			});
			TokenWriter.WriteText(stream, "j\n");
		}
		
		/// <summary>
		/// Null means a solid line, written as an empty dash array with phase 0.
		/// </summary>
		internal static void SetDashPattern(Stream stream, double[] dashArray, double dashPhase)
		{
			if (dashArray == null)
			{
				TokenWriter.WriteText(stream, "[] 0 d\n");
				return;
			}
			TokenWriter.WriteText(stream, "[");
			TokenWriter.WriteNumbers(stream, dashArray);
			TokenWriter.WriteText(stream, "] ");
			TokenWriter.WriteNumbers(stream, new double[]
			{
				dashPhase
			});
			TokenWriter.WriteText(stream, "d\n");
		}
		
		/// <summary>
		/// Concatenates the six numbers a b c d e f onto the current transformation.
		/// </summary>
		internal static void ConcatMatrix(Stream stream, double a, double b, double c, double d, double e, double f)
		{
			TokenWriter.WriteNumbers(stream, new double[]
			{
				a,
				b,
				c,
				d,
				e,
				f
			});
			TokenWriter.WriteText(stream, "cm\n");
		}
		
		internal static void SetExtGState(Stream stream, string stateName)
		{
			TokenWriter.WriteText(stream, stateName);
			TokenWriter.WriteText(stream, " gs\n");
		}
		
		/// <summary>
		/// Saves the graphics state; each save must be matched by a later restore.
		/// </summary>
		internal static void SaveGraphicsState(Stream stream)
		{
			TokenWriter.WriteText(stream, "q\n");
		}
		
		internal static void RestoreGraphicsState(Stream stream)
		{
			TokenWriter.WriteText(stream, "Q\n");
		}
		
		/// <summary>
		/// 'n' ends the path without painting, so the path only sets the clipping region. This one
		/// uses the nonzero winding rule.
		/// </summary>
		internal static void ClipNonZero(Stream stream)
		{
			TokenWriter.WriteText(stream, "W\nn\n");
		}
		
		/// <summary>
		/// Same as the clip above but with the even-odd rule.
		/// </summary>
		internal static void ClipEvenOdd(Stream stream)
		{
			TokenWriter.WriteText(stream, "W*\nn\n");
		}
		
		internal static void SetStrokeColorSpace(Stream stream, string colorSpaceName)
		{
			TokenWriter.WriteText(stream, colorSpaceName);
			TokenWriter.WriteText(stream, " CS\n");
		}
		
		internal static void SetFillColorSpace(Stream stream, string colorSpaceName)
		{
			TokenWriter.WriteText(stream, colorSpaceName);
			TokenWriter.WriteText(stream, " cs\n");
		}
		
		/// <summary>
		/// The stroke colour operator name comes from the colour space, so it matches the number of
		/// components written.
		/// </summary>
		internal static void SetStrokeColor(Stream stream, PdfColorSpace colorSpace, double[] components, int startIndex, int count)
		{
			TokenWriter.WriteNumbers(stream, components, startIndex, count);
			TokenWriter.WriteText(stream, colorSpace.StrokeColorOperator + "\n");
		}
		
		/// <summary>
		/// Pattern stroke colour. Components, when present, must come before the pattern name, and
		/// SCN must be last. Either part may be null.
		/// </summary>
		internal static void SetStrokePattern(Stream stream, PdfColorSpace colorSpace, string patternName, double[] components, int startIndex, int count)
		{
			if (components != null)
			{
				TokenWriter.WriteNumbers(stream, components, startIndex, count);
			}
			if (patternName != null)
			{
				TokenWriter.WriteText(stream, patternName + " ");
			}
			TokenWriter.WriteText(stream, "SCN\n");
		}

		/// <summary>
		/// Fill counterpart of the stroke colour method above, with the operator taken from the
		/// colour space.
		/// </summary>
		internal static void SetFillColor(Stream stream, PdfColorSpace colorSpace, double[] components, int startIndex, int count)
		{
			TokenWriter.WriteNumbers(stream, components, startIndex, count);
			TokenWriter.WriteText(stream, colorSpace.FillColorOperator + "\n");
		}
		
		/// <summary>
		/// Fill counterpart of the pattern method above; it ends with lowercase scn.
		/// </summary>
		internal static void SetFillPattern(Stream stream, PdfColorSpace colorSpace, string patternName, double[] components, int startIndex, int count)
		{
			if (components != null)
			{
				TokenWriter.WriteNumbers(stream, components, startIndex, count);
			}
			if (patternName != null)
			{
				TokenWriter.WriteText(stream, patternName + " ");
			}
			TokenWriter.WriteText(stream, "scn\n");
		}
		
		internal static void StrokePath(Stream stream)
		{
			TokenWriter.WriteText(stream, "S\n");
		}
		
		internal static void FillPath(Stream stream)
		{
			TokenWriter.WriteText(stream, "f\n");
		}
		
		internal static void FillPathEvenOdd(Stream stream)
		{
			TokenWriter.WriteText(stream, "f*\n");
		}
		
		internal static void FillAndStrokePath(Stream stream)
		{
			TokenWriter.WriteText(stream, "B\n");
		}
		
		internal static void FillAndStrokePathEvenOdd(Stream stream)
		{
			TokenWriter.WriteText(stream, "B*\n");
		}
		
		internal static void ClosePath(Stream stream)
		{
			TokenWriter.WriteText(stream, "h\n");
		}
		
		internal static void MoveTo(Stream stream, double x, double y)
		{
			TokenWriter.WriteNumbers(stream, new double[]
			{
				x,
				y
			});
			TokenWriter.WriteText(stream, "m\n");
		}

		internal static void LineTo(Stream stream, double x, double y)
		{
			TokenWriter.WriteNumbers(stream, new double[]
			{
				x,
				y
			});
			TokenWriter.WriteText(stream, "l\n");
		}
		
		internal static void CurveTo(Stream stream, double x1, double y1, double x2, double y2, double x3, double y3)
		{
			TokenWriter.WriteNumbers(stream, new double[]
			{
				x1,
				y1,
				x2,
				y2,
				x3,
				y3
			});
			TokenWriter.WriteText(stream, "c\n");
		}
		
		internal static void CurveToY(Stream stream, double x1, double y1, double x3, double y3)
		{
			TokenWriter.WriteNumbers(stream, new double[]
			{
				x1,
				y1,
				x3,
				y3
			});
			TokenWriter.WriteText(stream, "y\n");
		}
		
		/// <summary>
		/// Straight line segment from the first point to the second.
		/// </summary>
		internal static void DrawLine(Stream stream, double x1, double y1, double x2, double y2)
		{
			GraphicsHelper.MoveTo(stream, x1, y1);
			GraphicsHelper.LineTo(stream, x2, y2);
		}
		
		/// <summary>
		/// Rectangle from (x, y) with the given width and
		/// height, rotated by rotation degrees. It is built as four lines and a close, not
		/// with 're', because a rotated rectangle is not axis-aligned.
		/// </summary>
		internal static void DrawRectangle(Stream stream, double x, double y, double width, double height, double rotation)
		{
			double x1;
			double y1;
			double x2;
			double y2;
			double x3;
			double y3;
			// The first corner is the pivot and needs no rotation. The other three corners are
			// turned by rotation degrees about it before the closed path is emitted.
			RotatePoint(x, y, x + width, y, rotation, out x1, out y1);
			RotatePoint(x, y, x + width, y + height, rotation, out x2, out y2);
			RotatePoint(x, y, x, y + height, rotation, out x3, out y3);
			GraphicsHelper.MoveTo(stream, x, y);
			GraphicsHelper.LineTo(stream, x1, y1);
			GraphicsHelper.LineTo(stream, x2, y2);
			GraphicsHelper.LineTo(stream, x3, y3);
			GraphicsHelper.ClosePath(stream);
		}
		
		/// <summary>
		/// Rounded rectangle drawn with the 'y' curve operator. Each corner uses the current point
		/// as the first control point and the sharp corner as the second, which gives a tight
		/// bevel-like curve. cornerWidth and cornerHeight are the corner width and height.
		/// Everything is rotated by rotation degrees about (x, y).
		/// </summary>
		internal static void DrawTightRoundedRectangle(Stream stream, double x, double y, double width, double height, double cornerWidth, double cornerHeight, double rotation)
		{
			double corner1X = x;
			double corner1Y = y;
			double corner2X = x + width;
			double corner2Y = y;
			double corner3X = x + width;
			double corner3Y = y + height;
			double corner4X = x;
			double corner4Y = y + height;
			double p1X = corner1X + cornerWidth / 2.0;
			double p1Y = corner1Y;
			double p2X = corner2X - cornerWidth / 2.0;
			double p2Y = corner2Y;
			double p3X = corner2X;
			double p3Y = corner2Y + cornerHeight / 2.0;
			double p4X = corner3X;
			double p4Y = corner3Y - cornerHeight / 2.0;
			double p5X = corner3X - cornerWidth / 2.0;
			double p5Y = corner3Y;
			double p6X = corner4X + cornerWidth / 2.0;
			double p6Y = corner4Y;
			double p7X = corner4X;
			double p7Y = corner4Y - cornerHeight / 2.0;
			double p8X = x;
			double p8Y = y + cornerHeight / 2.0;
			// corner1 is the rotation pivot, so it stays unrotated and can close the path directly
			// at the end.
			RotatePoint(x, y, corner2X, corner2Y, rotation, out corner2X, out corner2Y);
			RotatePoint(x, y, corner3X, corner3Y, rotation, out corner3X, out corner3Y);
			RotatePoint(x, y, corner4X, corner4Y, rotation, out corner4X, out corner4Y);
			RotatePoint(x, y, p1X, p1Y, rotation, out p1X, out p1Y);
			RotatePoint(x, y, p2X, p2Y, rotation, out p2X, out p2Y);
			RotatePoint(x, y, p3X, p3Y, rotation, out p3X, out p3Y);
			RotatePoint(x, y, p4X, p4Y, rotation, out p4X, out p4Y);
			RotatePoint(x, y, p5X, p5Y, rotation, out p5X, out p5Y);
			RotatePoint(x, y, p6X, p6Y, rotation, out p6X, out p6Y);
			RotatePoint(x, y, p7X, p7Y, rotation, out p7X, out p7Y);
			RotatePoint(x, y, p8X, p8Y, rotation, out p8X, out p8Y);
			GraphicsHelper.MoveTo(stream, p1X, p1Y);
			GraphicsHelper.LineTo(stream, p2X, p2Y);
			GraphicsHelper.CurveToY(stream, corner2X, corner2Y, p3X, p3Y);
			GraphicsHelper.LineTo(stream, p4X, p4Y);
			GraphicsHelper.CurveToY(stream, corner3X, corner3Y, p5X, p5Y);
			GraphicsHelper.LineTo(stream, p6X, p6Y);
			GraphicsHelper.CurveToY(stream, corner4X, corner4Y, p7X, p7Y);
			GraphicsHelper.LineTo(stream, p8X, p8Y);
			GraphicsHelper.CurveToY(stream, corner1X, corner1Y, p1X, p1Y);
		}
		
		/// <summary>
		/// Rounded rectangle built from four cubic corners. Kappa 0.55 approximates the
		/// quarter-ellipse handle length. cornerWidth and cornerHeight are the full corner
		/// diameters, so each radius is half of them.
		/// </summary>
		internal static void DrawRoundedRectangle(Stream stream, double x, double y, double width, double height, double cornerWidth, double cornerHeight, double rotation)
		{
			double kappa = 0.55;
			double radiusX = cornerWidth / 2.0;
			double radiusY = cornerHeight / 2.0;
			double p1X = x + radiusX;
			double p1Y = y;
			double p2X = x + width - radiusX;
			double p2Y = y;
			double p3X = p2X + kappa * radiusX;
			double p3Y = y;
			double p4X = x + width;
			double p4Y = y + radiusY - kappa * radiusY;
			double p5X = x + width;
			double p5Y = y + radiusY;
			double p6X = x + width;
			double p6Y = y + height - radiusY;
			double p7X = x + width;
			double p7Y = p6Y + kappa * radiusY;
			double p8X = x + width - radiusX + kappa * radiusX;
			double p8Y = y + height;
			double p9X = x + width - radiusX;
			double p9Y = y + height;
			double p10X = x + radiusX;
			double p10Y = y + height;
			double p11X = p10X - kappa * radiusX;
			double p11Y = y + height;
			double p12X = x;
			double p12Y = y + height - radiusY + kappa * radiusY;
			double p13X = x;
			double p13Y = y + height - radiusY;
			double p14X = x;
			double p14Y = y + radiusY;
			double p15X = x;
			double p15Y = y + radiusY - kappa * radiusY;
			double p16X = x + radiusX - kappa * radiusX;
			double p16Y = y;
			// p17 repeats p1 so that the last curve ends exactly where the path began.
			double p17X = p1X;
			double p17Y = p1Y;
			RotatePoint(x, y, p1X, p1Y, rotation, out p1X, out p1Y);
			RotatePoint(x, y, p2X, p2Y, rotation, out p2X, out p2Y);
			RotatePoint(x, y, p3X, p3Y, rotation, out p3X, out p3Y);
			RotatePoint(x, y, p4X, p4Y, rotation, out p4X, out p4Y);
			RotatePoint(x, y, p5X, p5Y, rotation, out p5X, out p5Y);
			RotatePoint(x, y, p6X, p6Y, rotation, out p6X, out p6Y);
			RotatePoint(x, y, p7X, p7Y, rotation, out p7X, out p7Y);
			RotatePoint(x, y, p8X, p8Y, rotation, out p8X, out p8Y);
			RotatePoint(x, y, p9X, p9Y, rotation, out p9X, out p9Y);
			RotatePoint(x, y, p10X, p10Y, rotation, out p10X, out p10Y);
			RotatePoint(x, y, p11X, p11Y, rotation, out p11X, out p11Y);
			RotatePoint(x, y, p12X, p12Y, rotation, out p12X, out p12Y);
			RotatePoint(x, y, p13X, p13Y, rotation, out p13X, out p13Y);
			RotatePoint(x, y, p14X, p14Y, rotation, out p14X, out p14Y);
			RotatePoint(x, y, p15X, p15Y, rotation, out p15X, out p15Y);
			RotatePoint(x, y, p16X, p16Y, rotation, out p16X, out p16Y);
			RotatePoint(x, y, p17X, p17Y, rotation, out p17X, out p17Y);
			GraphicsHelper.MoveTo(stream, p1X, p1Y);
			GraphicsHelper.LineTo(stream, p2X, p2Y);
			GraphicsHelper.CurveTo(stream, p3X, p3Y, p4X, p4Y, p5X, p5Y);
			GraphicsHelper.LineTo(stream, p6X, p6Y);
			GraphicsHelper.CurveTo(stream, p7X, p7Y, p8X, p8Y, p9X, p9Y);
			GraphicsHelper.LineTo(stream, p10X, p10Y);
			GraphicsHelper.CurveTo(stream, p11X, p11Y, p12X, p12Y, p13X, p13Y);
			GraphicsHelper.LineTo(stream, p14X, p14Y);
			GraphicsHelper.CurveTo(stream, p15X, p15Y, p16X, p16Y, p17X, p17Y);
		}
		
		/// <summary>
		/// Ellipse inscribed in the box, drawn as four quarter curves. It starts and ends at the
		/// middle of the right edge (p1 and p13 coincide before rotation). The whole shape is
		/// rotated by rotation degrees about the box origin.
		/// </summary>
		internal static void DrawEllipse(Stream stream, double x, double y, double width, double height, double rotation)
		{
			double kappa = 0.55;
			double radiusX = width / 2.0;
			double radiusY = height / 2.0;
			double p1X = x + width;
			double p1Y = y + radiusY;
			double p2X = x + width;
			double p2Y = y + radiusY + kappa * radiusY;
			double p3X = x + radiusX + kappa * radiusX;
			double p3Y = y + height;
			double p4X = x + radiusX;
			double p4Y = y + height;
			double p5X = x + radiusX - kappa * radiusX;
			double p5Y = y + height;
			double p6X = x;
			double p6Y = y + radiusY + kappa * radiusY;
			double p7X = x;
			double p7Y = y + radiusY;
			double p8X = x;
			double p8Y = y + radiusY - kappa * radiusY;
			double p9X = x + radiusX - kappa * radiusX;
			double p9Y = y;
			double p10X = x + radiusX;
			double p10Y = y;
			double p11X = x + radiusX + kappa * radiusX;
			double p11Y = y;
			double p12X = x + width;
			double p12Y = y + radiusY - kappa * radiusY;
			double p13X = x + width;
			double p13Y = y + radiusY;
			RotatePoint(x, y, p1X, p1Y, rotation, out p1X, out p1Y);
			RotatePoint(x, y, p2X, p2Y, rotation, out p2X, out p2Y);
			RotatePoint(x, y, p3X, p3Y, rotation, out p3X, out p3Y);
			RotatePoint(x, y, p4X, p4Y, rotation, out p4X, out p4Y);
			RotatePoint(x, y, p5X, p5Y, rotation, out p5X, out p5Y);
			RotatePoint(x, y, p6X, p6Y, rotation, out p6X, out p6Y);
			RotatePoint(x, y, p7X, p7Y, rotation, out p7X, out p7Y);
			RotatePoint(x, y, p8X, p8Y, rotation, out p8X, out p8Y);
			RotatePoint(x, y, p9X, p9Y, rotation, out p9X, out p9Y);
			RotatePoint(x, y, p10X, p10Y, rotation, out p10X, out p10Y);
			RotatePoint(x, y, p11X, p11Y, rotation, out p11X, out p11Y);
			RotatePoint(x, y, p12X, p12Y, rotation, out p12X, out p12Y);
			RotatePoint(x, y, p13X, p13Y, rotation, out p13X, out p13Y);
			GraphicsHelper.MoveTo(stream, p1X, p1Y);
			GraphicsHelper.CurveTo(stream, p2X, p2Y, p3X, p3Y, p4X, p4Y);
			GraphicsHelper.CurveTo(stream, p5X, p5Y, p6X, p6Y, p7X, p7Y);
			GraphicsHelper.CurveTo(stream, p8X, p8Y, p9X, p9Y, p10X, p10Y);
			GraphicsHelper.CurveTo(stream, p11X, p11Y, p12X, p12Y, p13X, p13Y);
		}
		
		/// <summary>
		/// Places an XObject with the top-left corner at (x, y), at the given
		/// width and height, rotated by rotation degrees. verticalFlip and
		/// horizontalFlip are ±1 flip factors for y and x. A value of -1 also moves the origin to
		/// the opposite edge, so the flipped image stays in the same box.
		/// </summary>
		internal static void DrawXObject(Stream stream, string xObjectName, double x, double y, double width, double height, double rotation, double scaleX, double scaleY, int verticalFlip, int horizontalFlip)
		{
			// The angle is negated because positive angles here turn clockwise in y-down space.
			rotation = -rotation;
			double sin = Math.Sin(Math.PI * rotation / 180.0);
			double cos = Math.Cos(Math.PI * rotation / 180.0);
			// Without flips the origin is the rotated bottom-left corner. The image is later
			// scaled by -height, so the origin must sit at the bottom.
			double originX = x - height * sin;
			double originY = y + height * cos;
			if (verticalFlip == -1 && horizontalFlip == -1)
			{
				RotatePoint(x, y, x + width, y, -rotation, out originX, out originY);
			}
			else if (verticalFlip == -1)
			{
				originX = x;
				originY = y;
			}
			else if (horizontalFlip == -1)
			{
				RotatePoint(x, y, x + width, y + height, -rotation, out originX, out originY);
			}
			TokenWriter.WriteText(stream, "q\n");
			TokenWriter.WriteNumbers(stream, new double[]
			{
				cos,
				sin,
				-sin,
				cos,
				originX,
				originY
			});
			TokenWriter.WriteText(stream, "cm\n");
			// The negative height undoes the page-level y flip so the image is not drawn upside
			// down. The ±1 factors then apply any requested mirroring.
			TokenWriter.WriteNumbers(stream, new double[]
			{
				scaleX * horizontalFlip,
				0.0,
				0.0,
				-scaleY * verticalFlip,
				0.0,
				0.0
			});
			TokenWriter.WriteText(stream, "cm\n");
			TokenWriter.WriteText(stream, xObjectName + " Do\nQ\n");
		}

		/// <summary>
		/// Emits a complete text object: begin, text matrix and render mode, font, shown string,
		/// end. The order is required because font and matrix must be set before showing text.
		/// </summary>
		internal static void DrawText(Stream stream, byte[] encodedText, string fontName, double fontSize, int renderMode, double x, double y, double rotation)
		{
			GraphicsHelper.BeginText(stream, renderMode, x, y, rotation);
			GraphicsHelper.SetFont(stream, fontName, fontSize);
			GraphicsHelper.ShowTextArray(stream, encodedText);
			GraphicsHelper.EndText(stream);
		}

		/// <summary>
		/// The text matrix mirrors y (the fourth entry is -cos) so glyphs stand upright under the
		/// y-down page transform. renderMode is the text render mode.
		/// </summary>
		internal static void BeginText(Stream stream, int renderMode, double x, double y, double rotation)
		{
			rotation = -rotation;
			double sin = Math.Sin(Math.PI * rotation / 180.0);
			double cos = Math.Cos(Math.PI * rotation / 180.0);
			TokenWriter.WriteText(stream, "BT\n");
			TokenWriter.WriteNumbers(stream, new double[]
			{
				cos,
				sin,
				sin,
				-cos,
				x,
				y
			});
			TokenWriter.WriteText(stream, "Tm\n");
			TokenWriter.WriteText(stream, renderMode.ToString() + " Tr\n");
		}

		/// <summary>
		/// The bytes are written raw between brackets, so they must already be valid, escaped
		/// string operands for TJ. Byte 91 is '['.
		/// </summary>
		internal static void ShowTextArray(Stream stream, byte[] encodedText)
		{
			stream.WriteByte(91);
			stream.Write(encodedText, 0, encodedText.Length);
			TokenWriter.WriteText(stream, "] TJ\n");
		}

		internal static void MoveTextPosition(Stream stream, double x, double y)
		{
			TokenWriter.WriteNumbers(stream, new double[]
			{
				x,
				y
			});
			TokenWriter.WriteText(stream, "Td\n");
		}

		internal static void SetFont(Stream stream, string fontName, double fontSize)
		{
			TokenWriter.WriteText(stream, fontName + " ");
			TokenWriter.WriteNumbers(stream, new double[]
			{
				fontSize
			});
			TokenWriter.WriteText(stream, "Tf\n");
		}
		
		internal static void EndText(Stream stream)
		{
			TokenWriter.WriteText(stream, "ET\n");
		}
		
		/// <summary>
		/// Opens a marked-content sequence whose properties dictionary is serialised inline. It
		/// goes between the tag and BDC, so it must stay between those two writes. The tag name is
		/// passed through SyntaxHelper.EscapeName, along with whether it already starts with a
		/// slash.
		/// </summary>
		internal static void BeginMarkedContent(Stream stream, string tag, PdfCosDictionary properties)
		{
			string text = SyntaxHelper.EscapeName(tag, tag.StartsWith("/"));
			TokenWriter.WriteText(stream, text + " ");
			SaveContext saveContext = new SaveContext(0, stream, new NullSecurityHandler(), false);
			properties.Save(saveContext, 0L);
			TokenWriter.WriteText(stream, " BDC\n");
		}
		
		/// <summary>
		/// Closes the sequence opened by the BDC method; every BDC needs exactly one EMC.
		/// </summary>
		internal static void EndMarkedContent(Stream stream)
		{
			TokenWriter.WriteText(stream, "EMC\n");
		}
	}
}
