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
		/// Rotates the point (outputCount, variableSet) about the pivot (rootCancel, userDataSet)
		/// by lockInstance degrees, with y growing downward. The angle is measured as pivotY - y,
		/// and the result subtracts the sine. Example: pivot (0,0), point (10,0), 90 degrees gives
		/// distance 10 and a result of (0,-10). A point on the pivot has distance 0 and comes back
		/// unchanged.
		/// </summary>
		internal static void ShowPlugin(double rootCancel, double userDataSet, double outputCount, double variableSet, double lockInstance, out double fontSet, out double currentSyncObject)
		{
			fontSet = outputCount;
			currentSyncObject = variableSet;
			double distance = Math.Sqrt((outputCount - rootCancel) * (outputCount - rootCancel) + (variableSet - userDataSet) * (variableSet - userDataSet));
			double angle = Math.Atan2(userDataSet - variableSet, outputCount - rootCancel) * 180.0 / 3.1415926535897931;
			angle += lockInstance;
			fontSet = rootCancel + distance * Math.Cos(angle * 3.1415926535897931 / 180.0);
			currentSyncObject = userDataSet - distance * Math.Sin(angle * 3.1415926535897931 / 180.0);
		}
		
		/// <summary>
		/// Builds the six-number matrix that undoes a page rotation for the box [x0 y0 x1 y1] in
		/// rootCancel. Only 0, 90, 180 and 270 are recognised; any other value returns null, so
		/// callers must handle that. Example: 90 with box [0 0 612 792] gives 0 1 -1 0 792 0.
		/// </summary>
		internal static double[] JoinToolbox(double[] rootCancel, int userDataSet)
		{
			double[] matrix = null;
			switch (userDataSet)
			{
			case 0:
				matrix = new double[]
				{
					1.0,
					0.0,
					0.0,
					1.0,
					-rootCancel[0],
					-rootCancel[1]
				};
				break;
			case 90:
				matrix = new double[]
				{
					0.0,
					1.0,
					-1.0,
					0.0,
					rootCancel[3],
					-rootCancel[0]
				};
				break;
			case 180:
				matrix = new double[]
				{
					-1.0,
					0.0,
					0.0,
					-1.0,
					rootCancel[2],
					rootCancel[3]
				};
				break;
			case 270:
				matrix = new double[]
				{
					0.0,
					-1.0,
					1.0,
					0.0,
					-rootCancel[1],
					rootCancel[2]
				};
				break;
			}
			return matrix;
		}
		
		/// <summary>
		/// Approximates an elliptical arc inside the box (rootCancel, userDataSet, outputCount,
		/// variableSet) with cubic Bezier segments. The arc starts at lockInstance degrees and
		/// sweeps fontSet degrees. Each segment fills 8 slots: start x,y, two control points, end
		/// x,y. Y is mirrored for y-down space.
		/// </summary>
		internal static double[] OpenRegistry(double rootCancel, double userDataSet, double outputCount, double variableSet, double lockInstance, double fontSet)
		{
			double sweep;
			int segments;
			// No segment may span more than 90 degrees, because the control-point formula loses
			// accuracy past a quarter turn. Example: a 200 degree sweep becomes 3 segments of
			// 66.67 degrees.
			if (Math.Abs(fontSet) <= 90.0)
			{
				sweep = fontSet;
				segments = 1;
			}
			else
			{
				segments = (int)Math.Ceiling(Math.Abs(fontSet) / 90.0);
				sweep = fontSet / segments;
			}
			double[] points = new double[segments * 8];
			double radiusX = outputCount / 2.0;
			double radiusY = variableSet / 2.0;
			double halfAngle = sweep * 3.1415926535897931 / 360.0;
			// This is the control-handle length for one segment as a fraction of the radius,
			// 4/3·tan(sweep/4). Example: a 90 degree segment gives halfAngle 45 degrees and kappa
			// ≈ 0.5523. Abs keeps it positive, so the sign branch below picks the handle
			// direction.
			double kappa = Math.Abs(1.3333333333333333 * (1.0 - Math.Cos(halfAngle)) / Math.Sin(halfAngle));
			for (int i = 0; i < segments; i++)
			{
				double centerX = rootCancel + outputCount / 2.0;
				double centerY = userDataSet + variableSet / 2.0;
				double startAngle = (lockInstance + i * sweep) * 3.1415926535897931 / 180.0;
				double endAngle = (lockInstance + (i + 1) * sweep) * 3.1415926535897931 / 180.0;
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
		/// Sets up a y-down drawing space for a page rotated by fontSet degrees. The translation
		/// moves the origin to the corner that becomes top-left after rotation. The y flip then
		/// makes y grow downward. Only 0, 90, 180, 270 and -90 emit anything; other values write
		/// nothing.
		/// </summary>
		internal static void BatchBuildFile(Stream rootCancel, double userDataSet, double outputCount, double variableSet, double lockInstance, int fontSet)
		{
			if (fontSet == 0)
			{
				TokenWriter.WriteText(rootCancel, "1 0 0 1 ");
				TokenWriter.WriteNumbers(rootCancel, new double[]
				{
					userDataSet,
					lockInstance
				});
				TokenWriter.WriteText(rootCancel, "cm\n");
				TokenWriter.WriteText(rootCancel, "1 0 0 -1 0 0 cm\n");
			}
			if (fontSet == 90)
			{
				TokenWriter.WriteText(rootCancel, "1 0 0 1 ");
				TokenWriter.WriteNumbers(rootCancel, new double[]
				{
					userDataSet,
					outputCount
				});
				TokenWriter.WriteText(rootCancel, "cm\n");
				TokenWriter.WriteText(rootCancel, "0 1 -1 0 0 0 cm\n");
				TokenWriter.WriteText(rootCancel, "1 0 0 -1 0 0 cm\n");
			}
			if (fontSet == 180)
			{
				TokenWriter.WriteText(rootCancel, "1 0 0 1 ");
				TokenWriter.WriteNumbers(rootCancel, new double[]
				{
					variableSet,
					outputCount
				});
				TokenWriter.WriteText(rootCancel, "cm\n");
				// At 180 the translation already lands on the far corner, so a single x mirror
				// gives the y-down orientation.
				TokenWriter.WriteText(rootCancel, "-1 0 0 1 0 0 cm\n");
			}
			if (fontSet == 270 || fontSet == -90)
			{
				TokenWriter.WriteText(rootCancel, "1 0 0 1 ");
				TokenWriter.WriteNumbers(rootCancel, new double[]
				{
					variableSet,
					lockInstance
				});
				TokenWriter.WriteText(rootCancel, "cm\n");
				TokenWriter.WriteText(rootCancel, "0 -1 1 0 0 0 cm\n");
				TokenWriter.WriteText(rootCancel, "1 0 0 -1 0 0 cm\n");
			}
		}
		
		internal static void EditActivator(Stream rootCancel, double userDataSet)
		{
			TokenWriter.WriteNumbers(rootCancel, new double[]
			{
				userDataSet
			});
			TokenWriter.WriteText(rootCancel, "w\n");
		}
		
		internal static void ExitFunction(Stream rootCancel, int userDataSet)
		{
			TokenWriter.WriteNumbers(rootCancel, new double[]
			{
				userDataSet
			});
			TokenWriter.WriteText(rootCancel, "J\n");
		}
		
		internal static void ReplaceSelection(Stream rootCancel, int userDataSet)
		{
			TokenWriter.WriteNumbers(rootCancel, new double[]
			{
				userDataSet
			});
			TokenWriter.WriteText(rootCancel, "j\n");
		}
		
		/// <summary>
		/// Null means a solid line, written as an empty dash array with phase 0.
		/// </summary>
		internal static void SortDockingPane(Stream rootCancel, double[] userDataSet, double outputCount)
		{
			if (userDataSet == null)
			{
				TokenWriter.WriteText(rootCancel, "[] 0 d\n");
				return;
			}
			TokenWriter.WriteText(rootCancel, "[");
			TokenWriter.WriteNumbers(rootCancel, userDataSet);
			TokenWriter.WriteText(rootCancel, "] ");
			TokenWriter.WriteNumbers(rootCancel, new double[]
			{
				outputCount
			});
			TokenWriter.WriteText(rootCancel, "d\n");
		}
		
		/// <summary>
		/// Concatenates the six numbers a b c d e f onto the current transformation.
		/// </summary>
		internal static void CloseTextFile(Stream rootCancel, double userDataSet, double outputCount, double variableSet, double lockInstance, double fontSet, double currentSyncObject)
		{
			TokenWriter.WriteNumbers(rootCancel, new double[]
			{
				userDataSet,
				outputCount,
				variableSet,
				lockInstance,
				fontSet,
				currentSyncObject
			});
			TokenWriter.WriteText(rootCancel, "cm\n");
		}
		
		internal static void QuotePackage(Stream rootCancel, string userDataSet)
		{
			TokenWriter.WriteText(rootCancel, userDataSet);
			TokenWriter.WriteText(rootCancel, " gs\n");
		}
		
		/// <summary>
		/// Saves the graphics state; each save must be matched by a later restore.
		/// </summary>
		internal static void AllocateTextFile(Stream rootCancel)
		{
			TokenWriter.WriteText(rootCancel, "q\n");
		}
		
		internal static void CopyFunction(Stream rootCancel)
		{
			TokenWriter.WriteText(rootCancel, "Q\n");
		}
		
		/// <summary>
		/// 'n' ends the path without painting, so the path only sets the clipping region. This one
		/// uses the nonzero winding rule.
		/// </summary>
		internal static void JoinToolbar(Stream rootCancel)
		{
			TokenWriter.WriteText(rootCancel, "W\nn\n");
		}
		
		/// <summary>
		/// Same as the clip above but with the even-odd rule.
		/// </summary>
		internal static void GeneratePackage(Stream rootCancel)
		{
			TokenWriter.WriteText(rootCancel, "W*\nn\n");
		}
		
		internal static void ResolveXmlFile(Stream rootCancel, string userDataSet)
		{
			TokenWriter.WriteText(rootCancel, userDataSet);
			TokenWriter.WriteText(rootCancel, " CS\n");
		}
		
		internal static void DetachProject(Stream rootCancel, string userDataSet)
		{
			TokenWriter.WriteText(rootCancel, userDataSet);
			TokenWriter.WriteText(rootCancel, " cs\n");
		}
		
		/// <summary>
		/// The stroke colour operator name comes from the colour space, so it matches the number of
		/// components written.
		/// </summary>
		internal static void UncheckConnection(Stream rootCancel, PdfColorSpace userDataSet, double[] outputCount, int variableSet, int lockInstance)
		{
			TokenWriter.WriteNumbers(rootCancel, outputCount, variableSet, lockInstance);
			TokenWriter.WriteText(rootCancel, userDataSet.StrokeColorOperator + "\n");
		}
		
		/// <summary>
		/// Pattern stroke colour. Components, when present, must come before the pattern name, and
		/// SCN must be last. Either part may be null.
		/// </summary>
		internal static void UpdateServer(Stream rootCancel, PdfColorSpace userDataSet, string outputCount, double[] variableSet, int lockInstance, int fontSet)
		{
			if (variableSet != null)
			{
				TokenWriter.WriteNumbers(rootCancel, variableSet, lockInstance, fontSet);
			}
			if (outputCount != null)
			{
				TokenWriter.WriteText(rootCancel, outputCount + " ");
			}
			TokenWriter.WriteText(rootCancel, "SCN\n");
		}

		/// <summary>
		/// Fill counterpart of the stroke colour method above, with the operator taken from the
		/// colour space.
		/// </summary>
		internal static void PrintGroup(Stream rootCancel, PdfColorSpace userDataSet, double[] outputCount, int variableSet, int lockInstance)
		{
			TokenWriter.WriteNumbers(rootCancel, outputCount, variableSet, lockInstance);
			TokenWriter.WriteText(rootCancel, userDataSet.FillColorOperator + "\n");
		}
		
		/// <summary>
		/// Fill counterpart of the pattern method above; it ends with lowercase scn.
		/// </summary>
		internal static void ClearBookmark(Stream rootCancel, PdfColorSpace userDataSet, string outputCount, double[] variableSet, int lockInstance, int fontSet)
		{
			if (variableSet != null)
			{
				TokenWriter.WriteNumbers(rootCancel, variableSet, lockInstance, fontSet);
			}
			if (outputCount != null)
			{
				TokenWriter.WriteText(rootCancel, outputCount + " ");
			}
			TokenWriter.WriteText(rootCancel, "scn\n");
		}
		
		internal static void ChangeAction(Stream rootCancel)
		{
			TokenWriter.WriteText(rootCancel, "S\n");
		}
		
		internal static void SaveWindow(Stream rootCancel)
		{
			TokenWriter.WriteText(rootCancel, "f\n");
		}
		
		internal static void AllocateMenu(Stream rootCancel)
		{
			TokenWriter.WriteText(rootCancel, "f*\n");
		}
		
		internal static void NavigateProject(Stream rootCancel)
		{
			TokenWriter.WriteText(rootCancel, "B\n");
		}
		
		internal static void RebuildCommand(Stream rootCancel)
		{
			TokenWriter.WriteText(rootCancel, "B*\n");
		}
		
		internal static void CleanSelection(Stream rootCancel)
		{
			TokenWriter.WriteText(rootCancel, "h\n");
		}
		
		internal static void RebuildFile(Stream rootCancel, double userDataSet, double outputCount)
		{
			TokenWriter.WriteNumbers(rootCancel, new double[]
			{
				userDataSet,
				outputCount
			});
			TokenWriter.WriteText(rootCancel, "m\n");
		}

		internal static void DisposeBuilder(Stream rootCancel, double userDataSet, double outputCount)
		{
			TokenWriter.WriteNumbers(rootCancel, new double[]
			{
				userDataSet,
				outputCount
			});
			TokenWriter.WriteText(rootCancel, "l\n");
		}
		
		internal static void PrintProcess(Stream rootCancel, double userDataSet, double outputCount, double variableSet, double lockInstance, double fontSet, double currentSyncObject)
		{
			TokenWriter.WriteNumbers(rootCancel, new double[]
			{
				userDataSet,
				outputCount,
				variableSet,
				lockInstance,
				fontSet,
				currentSyncObject
			});
			TokenWriter.WriteText(rootCancel, "c\n");
		}
		
		internal static void IncreaseConfig(Stream rootCancel, double userDataSet, double outputCount, double variableSet, double lockInstance)
		{
			TokenWriter.WriteNumbers(rootCancel, new double[]
			{
				userDataSet,
				outputCount,
				variableSet,
				lockInstance
			});
			TokenWriter.WriteText(rootCancel, "y\n");
		}
		
		/// <summary>
		/// Straight line segment from the first point to the second.
		/// </summary>
		internal static void FormatServer(Stream rootCancel, double userDataSet, double outputCount, double variableSet, double lockInstance)
		{
			GraphicsHelper.RebuildFile(rootCancel, userDataSet, outputCount);
			GraphicsHelper.DisposeBuilder(rootCancel, variableSet, lockInstance);
		}
		
		/// <summary>
		/// Rectangle from (userDataSet, outputCount) with width variableSet and height
		/// lockInstance, rotated by fontSet degrees. It is built as four lines and a close, not
		/// with 're', because a rotated rectangle is not axis-aligned.
		/// </summary>
		internal static void SearchPackage(Stream rootCancel, double userDataSet, double outputCount, double variableSet, double lockInstance, double fontSet)
		{
			double x1;
			double y1;
			double x2;
			double y2;
			double x3;
			double y3;
			// The first corner is the pivot and needs no rotation. The other three corners are
			// turned by fontSet degrees about it before the closed path is emitted.
			ShowPlugin(userDataSet, outputCount, userDataSet + variableSet, outputCount, fontSet, out x1, out y1);
			ShowPlugin(userDataSet, outputCount, userDataSet + variableSet, outputCount + lockInstance, fontSet, out x2, out y2);
			ShowPlugin(userDataSet, outputCount, userDataSet, outputCount + lockInstance, fontSet, out x3, out y3);
			GraphicsHelper.RebuildFile(rootCancel, userDataSet, outputCount);
			GraphicsHelper.DisposeBuilder(rootCancel, x1, y1);
			GraphicsHelper.DisposeBuilder(rootCancel, x2, y2);
			GraphicsHelper.DisposeBuilder(rootCancel, x3, y3);
			GraphicsHelper.CleanSelection(rootCancel);
		}
		
		/// <summary>
		/// Rounded rectangle drawn with the 'y' curve operator. Each corner uses the current point
		/// as the first control point and the sharp corner as the second, which gives a tight
		/// bevel-like curve. fontSet and currentSyncObject are the corner width and height.
		/// Everything is rotated by generatorPosition degrees about (userDataSet, outputCount).
		/// </summary>
		internal static void SearchReference(Stream rootCancel, double userDataSet, double outputCount, double variableSet, double lockInstance, double fontSet, double currentSyncObject, double generatorPosition)
		{
			double corner1X = userDataSet;
			double corner1Y = outputCount;
			double corner2X = userDataSet + variableSet;
			double corner2Y = outputCount;
			double corner3X = userDataSet + variableSet;
			double corner3Y = outputCount + lockInstance;
			double corner4X = userDataSet;
			double corner4Y = outputCount + lockInstance;
			double p1X = corner1X + fontSet / 2.0;
			double p1Y = corner1Y;
			double p2X = corner2X - fontSet / 2.0;
			double p2Y = corner2Y;
			double p3X = corner2X;
			double p3Y = corner2Y + currentSyncObject / 2.0;
			double p4X = corner3X;
			double p4Y = corner3Y - currentSyncObject / 2.0;
			double p5X = corner3X - fontSet / 2.0;
			double p5Y = corner3Y;
			double p6X = corner4X + fontSet / 2.0;
			double p6Y = corner4Y;
			double p7X = corner4X;
			double p7Y = corner4Y - currentSyncObject / 2.0;
			double p8X = userDataSet;
			double p8Y = outputCount + currentSyncObject / 2.0;
			// corner1 is the rotation pivot, so it stays unrotated and can close the path directly
			// at the end.
			ShowPlugin(userDataSet, outputCount, corner2X, corner2Y, generatorPosition, out corner2X, out corner2Y);
			ShowPlugin(userDataSet, outputCount, corner3X, corner3Y, generatorPosition, out corner3X, out corner3Y);
			ShowPlugin(userDataSet, outputCount, corner4X, corner4Y, generatorPosition, out corner4X, out corner4Y);
			ShowPlugin(userDataSet, outputCount, p1X, p1Y, generatorPosition, out p1X, out p1Y);
			ShowPlugin(userDataSet, outputCount, p2X, p2Y, generatorPosition, out p2X, out p2Y);
			ShowPlugin(userDataSet, outputCount, p3X, p3Y, generatorPosition, out p3X, out p3Y);
			ShowPlugin(userDataSet, outputCount, p4X, p4Y, generatorPosition, out p4X, out p4Y);
			ShowPlugin(userDataSet, outputCount, p5X, p5Y, generatorPosition, out p5X, out p5Y);
			ShowPlugin(userDataSet, outputCount, p6X, p6Y, generatorPosition, out p6X, out p6Y);
			ShowPlugin(userDataSet, outputCount, p7X, p7Y, generatorPosition, out p7X, out p7Y);
			ShowPlugin(userDataSet, outputCount, p8X, p8Y, generatorPosition, out p8X, out p8Y);
			GraphicsHelper.RebuildFile(rootCancel, p1X, p1Y);
			GraphicsHelper.DisposeBuilder(rootCancel, p2X, p2Y);
			GraphicsHelper.IncreaseConfig(rootCancel, corner2X, corner2Y, p3X, p3Y);
			GraphicsHelper.DisposeBuilder(rootCancel, p4X, p4Y);
			GraphicsHelper.IncreaseConfig(rootCancel, corner3X, corner3Y, p5X, p5Y);
			GraphicsHelper.DisposeBuilder(rootCancel, p6X, p6Y);
			GraphicsHelper.IncreaseConfig(rootCancel, corner4X, corner4Y, p7X, p7Y);
			GraphicsHelper.DisposeBuilder(rootCancel, p8X, p8Y);
			GraphicsHelper.IncreaseConfig(rootCancel, corner1X, corner1Y, p1X, p1Y);
		}
		
		/// <summary>
		/// Rounded rectangle built from four cubic corners. Kappa 0.55 approximates the
		/// quarter-ellipse handle length. fontSet and currentSyncObject are the full corner
		/// diameters, so each radius is half of them.
		/// </summary>
		internal static void SearchNode(Stream rootCancel, double userDataSet, double outputCount, double variableSet, double lockInstance, double fontSet, double currentSyncObject, double generatorPosition)
		{
			double kappa = 0.55;
			double radiusX = fontSet / 2.0;
			double radiusY = currentSyncObject / 2.0;
			double p1X = userDataSet + radiusX;
			double p1Y = outputCount;
			double p2X = userDataSet + variableSet - radiusX;
			double p2Y = outputCount;
			double p3X = p2X + kappa * radiusX;
			double p3Y = outputCount;
			double p4X = userDataSet + variableSet;
			double p4Y = outputCount + radiusY - kappa * radiusY;
			double p5X = userDataSet + variableSet;
			double p5Y = outputCount + radiusY;
			double p6X = userDataSet + variableSet;
			double p6Y = outputCount + lockInstance - radiusY;
			double p7X = userDataSet + variableSet;
			double p7Y = p6Y + kappa * radiusY;
			double p8X = userDataSet + variableSet - radiusX + kappa * radiusX;
			double p8Y = outputCount + lockInstance;
			double p9X = userDataSet + variableSet - radiusX;
			double p9Y = outputCount + lockInstance;
			double p10X = userDataSet + radiusX;
			double p10Y = outputCount + lockInstance;
			double p11X = p10X - kappa * radiusX;
			double p11Y = outputCount + lockInstance;
			double p12X = userDataSet;
			double p12Y = outputCount + lockInstance - radiusY + kappa * radiusY;
			double p13X = userDataSet;
			double p13Y = outputCount + lockInstance - radiusY;
			double p14X = userDataSet;
			double p14Y = outputCount + radiusY;
			double p15X = userDataSet;
			double p15Y = outputCount + radiusY - kappa * radiusY;
			double p16X = userDataSet + radiusX - kappa * radiusX;
			double p16Y = outputCount;
			// p17 repeats p1 so that the last curve ends exactly where the path began.
			double p17X = p1X;
			double p17Y = p1Y;
			ShowPlugin(userDataSet, outputCount, p1X, p1Y, generatorPosition, out p1X, out p1Y);
			ShowPlugin(userDataSet, outputCount, p2X, p2Y, generatorPosition, out p2X, out p2Y);
			ShowPlugin(userDataSet, outputCount, p3X, p3Y, generatorPosition, out p3X, out p3Y);
			ShowPlugin(userDataSet, outputCount, p4X, p4Y, generatorPosition, out p4X, out p4Y);
			ShowPlugin(userDataSet, outputCount, p5X, p5Y, generatorPosition, out p5X, out p5Y);
			ShowPlugin(userDataSet, outputCount, p6X, p6Y, generatorPosition, out p6X, out p6Y);
			ShowPlugin(userDataSet, outputCount, p7X, p7Y, generatorPosition, out p7X, out p7Y);
			ShowPlugin(userDataSet, outputCount, p8X, p8Y, generatorPosition, out p8X, out p8Y);
			ShowPlugin(userDataSet, outputCount, p9X, p9Y, generatorPosition, out p9X, out p9Y);
			ShowPlugin(userDataSet, outputCount, p10X, p10Y, generatorPosition, out p10X, out p10Y);
			ShowPlugin(userDataSet, outputCount, p11X, p11Y, generatorPosition, out p11X, out p11Y);
			ShowPlugin(userDataSet, outputCount, p12X, p12Y, generatorPosition, out p12X, out p12Y);
			ShowPlugin(userDataSet, outputCount, p13X, p13Y, generatorPosition, out p13X, out p13Y);
			ShowPlugin(userDataSet, outputCount, p14X, p14Y, generatorPosition, out p14X, out p14Y);
			ShowPlugin(userDataSet, outputCount, p15X, p15Y, generatorPosition, out p15X, out p15Y);
			ShowPlugin(userDataSet, outputCount, p16X, p16Y, generatorPosition, out p16X, out p16Y);
			ShowPlugin(userDataSet, outputCount, p17X, p17Y, generatorPosition, out p17X, out p17Y);
			GraphicsHelper.RebuildFile(rootCancel, p1X, p1Y);
			GraphicsHelper.DisposeBuilder(rootCancel, p2X, p2Y);
			GraphicsHelper.PrintProcess(rootCancel, p3X, p3Y, p4X, p4Y, p5X, p5Y);
			GraphicsHelper.DisposeBuilder(rootCancel, p6X, p6Y);
			GraphicsHelper.PrintProcess(rootCancel, p7X, p7Y, p8X, p8Y, p9X, p9Y);
			GraphicsHelper.DisposeBuilder(rootCancel, p10X, p10Y);
			GraphicsHelper.PrintProcess(rootCancel, p11X, p11Y, p12X, p12Y, p13X, p13Y);
			GraphicsHelper.DisposeBuilder(rootCancel, p14X, p14Y);
			GraphicsHelper.PrintProcess(rootCancel, p15X, p15Y, p16X, p16Y, p17X, p17Y);
		}
		
		/// <summary>
		/// Ellipse inscribed in the box, drawn as four quarter curves. It starts and ends at the
		/// middle of the right edge (p1 and p13 coincide before rotation). The whole shape is
		/// rotated by fontSet degrees about the box origin.
		/// </summary>
		internal static void ShowComponent(Stream rootCancel, double userDataSet, double outputCount, double variableSet, double lockInstance, double fontSet)
		{
			double kappa = 0.55;
			double radiusX = variableSet / 2.0;
			double radiusY = lockInstance / 2.0;
			double p1X = userDataSet + variableSet;
			double p1Y = outputCount + radiusY;
			double p2X = userDataSet + variableSet;
			double p2Y = outputCount + radiusY + kappa * radiusY;
			double p3X = userDataSet + radiusX + kappa * radiusX;
			double p3Y = outputCount + lockInstance;
			double p4X = userDataSet + radiusX;
			double p4Y = outputCount + lockInstance;
			double p5X = userDataSet + radiusX - kappa * radiusX;
			double p5Y = outputCount + lockInstance;
			double p6X = userDataSet;
			double p6Y = outputCount + radiusY + kappa * radiusY;
			double p7X = userDataSet;
			double p7Y = outputCount + radiusY;
			double p8X = userDataSet;
			double p8Y = outputCount + radiusY - kappa * radiusY;
			double p9X = userDataSet + radiusX - kappa * radiusX;
			double p9Y = outputCount;
			double p10X = userDataSet + radiusX;
			double p10Y = outputCount;
			double p11X = userDataSet + radiusX + kappa * radiusX;
			double p11Y = outputCount;
			double p12X = userDataSet + variableSet;
			double p12Y = outputCount + radiusY - kappa * radiusY;
			double p13X = userDataSet + variableSet;
			double p13Y = outputCount + radiusY;
			ShowPlugin(userDataSet, outputCount, p1X, p1Y, fontSet, out p1X, out p1Y);
			ShowPlugin(userDataSet, outputCount, p2X, p2Y, fontSet, out p2X, out p2Y);
			ShowPlugin(userDataSet, outputCount, p3X, p3Y, fontSet, out p3X, out p3Y);
			ShowPlugin(userDataSet, outputCount, p4X, p4Y, fontSet, out p4X, out p4Y);
			ShowPlugin(userDataSet, outputCount, p5X, p5Y, fontSet, out p5X, out p5Y);
			ShowPlugin(userDataSet, outputCount, p6X, p6Y, fontSet, out p6X, out p6Y);
			ShowPlugin(userDataSet, outputCount, p7X, p7Y, fontSet, out p7X, out p7Y);
			ShowPlugin(userDataSet, outputCount, p8X, p8Y, fontSet, out p8X, out p8Y);
			ShowPlugin(userDataSet, outputCount, p9X, p9Y, fontSet, out p9X, out p9Y);
			ShowPlugin(userDataSet, outputCount, p10X, p10Y, fontSet, out p10X, out p10Y);
			ShowPlugin(userDataSet, outputCount, p11X, p11Y, fontSet, out p11X, out p11Y);
			ShowPlugin(userDataSet, outputCount, p12X, p12Y, fontSet, out p12X, out p12Y);
			ShowPlugin(userDataSet, outputCount, p13X, p13Y, fontSet, out p13X, out p13Y);
			GraphicsHelper.RebuildFile(rootCancel, p1X, p1Y);
			GraphicsHelper.PrintProcess(rootCancel, p2X, p2Y, p3X, p3Y, p4X, p4Y);
			GraphicsHelper.PrintProcess(rootCancel, p5X, p5Y, p6X, p6Y, p7X, p7Y);
			GraphicsHelper.PrintProcess(rootCancel, p8X, p8Y, p9X, p9Y, p10X, p10Y);
			GraphicsHelper.PrintProcess(rootCancel, p11X, p11Y, p12X, p12Y, p13X, p13Y);
		}
		
		/// <summary>
		/// Places an XObject with the top-left corner at (outputCount, variableSet), at width
		/// lockInstance and height fontSet, rotated by currentSyncObject degrees. currentWindow and
		/// valuesAvailable are ±1 flip factors for y and x. A value of -1 also moves the origin to
		/// the opposite edge, so the flipped image stays in the same box.
		/// </summary>
		internal static void CleanConnection(Stream rootCancel, string userDataSet, double outputCount, double variableSet, double lockInstance, double fontSet, double currentSyncObject, double generatorPosition, double optionsHeader, int currentWindow, int valuesAvailable)
		{
			// The angle is negated because positive angles here turn clockwise in y-down space.
			currentSyncObject = -currentSyncObject;
			double sin = Math.Sin(3.1415926535897931 * currentSyncObject / 180.0);
			double cos = Math.Cos(3.1415926535897931 * currentSyncObject / 180.0);
			// Without flips the origin is the rotated bottom-left corner. The image is later
			// scaled by -height, so the origin must sit at the bottom.
			double originX = outputCount - fontSet * sin;
			double originY = variableSet + fontSet * cos;
			if (currentWindow == -1 && valuesAvailable == -1)
			{
				ShowPlugin(outputCount, variableSet, outputCount + lockInstance, variableSet, -currentSyncObject, out originX, out originY);
			}
			else if (currentWindow == -1)
			{
				originX = outputCount;
				originY = variableSet;
			}
			else if (valuesAvailable == -1)
			{
				ShowPlugin(outputCount, variableSet, outputCount + lockInstance, variableSet + fontSet, -currentSyncObject, out originX, out originY);
			}
			TokenWriter.WriteText(rootCancel, "q\n");
			TokenWriter.WriteNumbers(rootCancel, new double[]
			{
				cos,
				sin,
				-sin,
				cos,
				originX,
				originY
			});
			TokenWriter.WriteText(rootCancel, "cm\n");
			// The negative height undoes the page-level y flip so the image is not drawn upside
			// down. The ±1 factors then apply any requested mirroring.
			TokenWriter.WriteNumbers(rootCancel, new double[]
			{
				generatorPosition * valuesAvailable,
				0.0,
				0.0,
				-optionsHeader * currentWindow,
				0.0,
				0.0
			});
			TokenWriter.WriteText(rootCancel, "cm\n");
			TokenWriter.WriteText(rootCancel, userDataSet + " Do\nQ\n");
		}

		/// <summary>
		/// Emits a complete text object: begin, text matrix and render mode, font, shown string,
		/// end. The order is required because font and matrix must be set before showing text.
		/// </summary>
		internal static void RemoveTextFile(Stream rootCancel, byte[] userDataSet, string outputCount, double variableSet, int lockInstance, double fontSet, double currentSyncObject, double generatorPosition)
		{
			GraphicsHelper.RemoveContext(rootCancel, lockInstance, fontSet, currentSyncObject, generatorPosition);
			GraphicsHelper.UncheckBitmap(rootCancel, outputCount, variableSet);
			GraphicsHelper.DisconnectDrive(rootCancel, userDataSet);
			GraphicsHelper.FormatImage(rootCancel);
		}

		/// <summary>
		/// The text matrix mirrors y (the fourth entry is -cos) so glyphs stand upright under the
		/// y-down page transform. userDataSet is the text render mode.
		/// </summary>
		internal static void RemoveContext(Stream rootCancel, int userDataSet, double outputCount, double variableSet, double lockInstance)
		{
			lockInstance = -lockInstance;
			double sin = Math.Sin(3.1415926535897931 * lockInstance / 180.0);
			double cos = Math.Cos(3.1415926535897931 * lockInstance / 180.0);
			TokenWriter.WriteText(rootCancel, "BT\n");
			TokenWriter.WriteNumbers(rootCancel, new double[]
			{
				cos,
				sin,
				sin,
				-cos,
				outputCount,
				variableSet
			});
			TokenWriter.WriteText(rootCancel, "Tm\n");
			TokenWriter.WriteText(rootCancel, userDataSet.ToString() + " Tr\n");
		}

		/// <summary>
		/// The bytes are written raw between brackets, so they must already be valid, escaped
		/// string operands for TJ. Byte 91 is '['.
		/// </summary>
		internal static void DisconnectDrive(Stream rootCancel, byte[] userDataSet)
		{
			rootCancel.WriteByte(91);
			rootCancel.Write(userDataSet, 0, userDataSet.Length);
			TokenWriter.WriteText(rootCancel, "] TJ\n");
		}

		internal static void SelectServer(Stream rootCancel, double userDataSet, double outputCount)
		{
			TokenWriter.WriteNumbers(rootCancel, new double[]
			{
				userDataSet,
				outputCount
			});
			TokenWriter.WriteText(rootCancel, "Td\n");
		}

		internal static void UncheckBitmap(Stream rootCancel, string userDataSet, double outputCount)
		{
			TokenWriter.WriteText(rootCancel, userDataSet + " ");
			TokenWriter.WriteNumbers(rootCancel, new double[]
			{
				outputCount
			});
			TokenWriter.WriteText(rootCancel, "Tf\n");
		}
		
		internal static void FormatImage(Stream rootCancel)
		{
			TokenWriter.WriteText(rootCancel, "ET\n");
		}
		
		/// <summary>
		/// Opens a marked-content sequence whose properties dictionary is serialised inline. It
		/// goes between the tag and BDC, so it must stay between those two writes. The tag name is
		/// passed through SyntaxHelper.EscapeName, along with whether it already starts with a
		/// slash.
		/// </summary>
		internal static void AddMemory(Stream rootCancel, string userDataSet, PdfCosDictionary outputCount)
		{
			string text = SyntaxHelper.EscapeName(userDataSet, userDataSet.StartsWith("/"));
			TokenWriter.WriteText(rootCancel, text + " ");
			SaveContext resourceType = new SaveContext(0, rootCancel, new NullSecurityHandler(), false);
			outputCount.Save(resourceType, 0L);
			TokenWriter.WriteText(rootCancel, " BDC\n");
		}
		
		/// <summary>
		/// Closes the sequence opened by the BDC method; every BDC needs exactly one EMC.
		/// </summary>
		internal static void OpenVector(Stream rootCancel)
		{
			TokenWriter.WriteText(rootCancel, "EMC\n");
		}
	}
}
