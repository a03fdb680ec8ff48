/*
 * Converts points and rectangles between a page's standard PDF space and a visual space. The
 * standard space is based on the crop box, or on the media box when there is no crop box. The
 * visual space starts at the top-left of the page as shown after its rotation, with Y growing
 * downward. The page-based overloads read the box and rotation and delegate to the coordinate
 * overloads, which are each other's inverse for 0, ±90, ±180 and ±270. The remaining helpers write
 * out pending TrueType font programs found in resources, merge two resource dictionaries, and
 * resolve keys inherited through /Parent.
 */
using System.Collections.Generic;
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using PdfCos = Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	class PageCoordinates
	{
		internal static PdfPoint StandardToVisual(PdfPoint point, PdfPage page)
		{
			PdfStandardRectangle pageBox = page.CropBox;

			if (pageBox == null)
			{
				pageBox = page.MediaBox;
			}

			// Works on a copy so the caller's point stays unchanged, because the coordinate
			// overload overwrites the point it receives.
			PdfPoint visualPoint = new PdfPoint(point.xCoordinate, point.yCoordinate);

			StandardToVisual(visualPoint, pageBox.LLX, pageBox.LLY, pageBox.URX, pageBox.URY, page.Rotation);

			return visualPoint;
		}

		/// <summary>
		/// Rewrites the point in place instead of returning one. With rotation 0 and box
		/// (0,0,612,792), standard (100,700) becomes visual (100,92). A rotation outside the listed
		/// cases matches no branch, so the point becomes (0,0).
		/// </summary>
		internal static	void StandardToVisual(PdfPoint point, double llx, double lly, double urx, double ury, int rotation)
		{
			double visualX = 0;
			double visualY = 0;

			switch (rotation)
			{
				case 0:
					visualX = point.xCoordinate - llx;
					visualY = ury - point.yCoordinate;
					break;

				// For 90 the axes swap: visual X runs along standard Y from lly and visual Y along
				// standard X from llx, so (100,700) in the box above gives (700,100).
				case 90:
				case -270:
					visualX = point.yCoordinate - lly;
					visualY = point.xCoordinate - llx;
					break;

				case 180:
				case -180:
					visualX = urx-point.xCoordinate;
					visualY = point.yCoordinate-lly;
					break;

				case 270:
				case -90:
					visualX = ury - point.yCoordinate;
					visualY = urx - point.xCoordinate;
					break;

			}

			point.xCoordinate = visualX;
			point.yCoordinate = visualY;
		}

		internal static PdfPoint VisualToStandard(Graphics.PdfPoint point, PdfPage page)
		{
			Graphics.PdfStandardRectangle pageBox = page.CropBox;

			if (pageBox == null)
				pageBox = page.MediaBox;

			double llx = pageBox.LLX;
			double lly = pageBox.LLY;
			double urx = pageBox.URX;
			double ury = pageBox.URY;
			int rotation = page.Rotation;

			return VisualToStandard(point, llx, lly, urx, ury, rotation);
		}

		/// <summary>
		/// Undoes the in-place StandardToVisual for the same box and rotation, but returns a new
		/// point and leaves the argument alone; an unlisted rotation gives (0,0). With rotation 0
		/// and box (0,0,612,792), visual (100,92) maps back to (100,700).
		/// </summary>
		internal static	PdfPoint VisualToStandard(Graphics.PdfPoint point, double llx, double lly, double urx, double ury, int rotation)
		{
			double standardX = 0;
			double standardY = 0;

			switch (rotation)
			{
				case 0:
					standardX = llx + point.X;
					standardY = ury - point.Y;
					break;

				case 90:
				case -270:
					standardX = llx + point.Y;
					standardY = lly + point.X;
					break;

				case 180:
				case -180:
					standardX = urx - point.X;
					standardY = lly + point.Y;
					break;

				case 270:
				case -90:
					standardX = urx - point.Y;
					standardY = ury - point.X;
					break;
			}

			return new PdfPoint(standardX, standardY);
		}

		internal static PdfVisualRectangle StandardRectangleToVisual(PdfStandardRectangle rectangle, PdfPage page)
		{
			PdfPoint lowerLeft = StandardToVisual(rectangle.LL, page);
			PdfPoint upperRight = StandardToVisual(rectangle.UR, page);

			// Rotation can turn the lower-left corner into any visual corner, so left and top take
			// the minima and width and height the absolute differences. With rotation 0 and box
			// (0,0,612,792), LL (100,100) and UR (200,300) map to (100,692) and (200,492), giving
			// left 100, top 492, width 100, height 200.
			double left = Math.Min(lowerLeft.X, upperRight.X);
			double top = Math.Min(lowerLeft.Y, upperRight.Y);
			double width = Math.Abs(upperRight.X - lowerLeft.X);
			double height = Math.Abs(upperRight.Y - lowerLeft.Y);

			return new PdfVisualRectangle(left, top, width, height);
		}

		internal static
		PdfStandardRectangle VisualRectangleToStandard(PdfVisualRectangle rectangle, PdfPage page)
		{
			// Converts the visual top-left and bottom-right corners and passes them on in that
			// order without min/max sorting, so with rotation 0 the first corner carries the
			// larger Y.
			PdfPoint firstCorner = VisualToStandard(new PdfPoint(rectangle.Left, rectangle.Top), page);
			PdfPoint secondCorner = VisualToStandard(new PdfPoint(rectangle.Left + rectangle.Width, rectangle.Top + rectangle.Height), page);

			return new PdfStandardRectangle(firstCorner.X, firstCorner.Y, secondCorner.X, secondCorner.Y);
		}

		/// <summary>
		/// processedResources works as a visited set, so a resource dictionary shared by several
		/// pages or reached again through nested forms is finalized only once and the recursion
		/// ends on repeats.
		/// </summary>
		internal static void FinalizeFonts(PdfCos.PdfCosDictionary resources, Dictionary<PdfCos.PdfCosDictionary,PdfCos.PdfCosDictionary> processedResources)
		{
			if (processedResources.ContainsKey(resources) == true)
			{
				return;
			}

			processedResources[resources] = resources;

			PdfCos.PdfCosDictionary fonts = resources[PdfNames.Font] as PdfCos.PdfCosDictionary;

			if (fonts != null)
			{
				foreach (string key in fonts.Keys)
				{
					PdfCos.PdfCosName fontKey = PdfNames.GetMatchingName(key);

					PdfCos.PdfCosDictionary font = fonts[fontKey] as PdfCos.PdfCosDictionary;

					if (font != null)
					{
						// Only fonts holding the internal TrueTypeParser entry are handled; that
						// entry wraps the TrueType program in a NullCosObject.
						NullCosObject fontSource = font[InternalNames.TrueTypeParser] as NullCosObject;

						if (fontSource != null)
						{
							TrueTypeFontProgram trueTypeFont = fontSource.WrappedObject as TrueTypeFontProgram;

							// Under Identity-H the character codes are glyph identifiers, so a
							// ToUnicode map built from the program is added to map them back to
							// text.
							if (font.GetKeyValueAsString("/Encoding", "") == "/Identity-H")
							{
								font["/ToUnicode"] = trueTypeFont.CreateToUnicodeMap();
							}

							PdfBlockStream outputBlockStream = trueTypeFont.CreateSubsetProgram();

							bool isEmbedded = trueTypeFont.IsEmbedded;

							PdfBlockStream cidSetStream = trueTypeFont.CidSet;

							string fontName = font.GetKeyValueAsString("/BaseFont", "");

							// Name strings keep their leading slash, so Substring(8) drops the
							// slash, a six-letter subset tag and the plus sign before the slash is
							// restored: /ABCDEF+Arial becomes /Arial.
							if (isEmbedded == false && fontName.IndexOf("+") != -1)
							{
								fontName = "/" + fontName.Substring(8);
								font[PdfNames.BaseFont] = new PdfCos.PdfCosName(fontName);
							}

							PdfCos.PdfCosDictionary fontDescriptor = font[PdfNames.FontDescriptor] as PdfCos.PdfCosDictionary;

							// Composite fonts keep their descriptor on the first descendant font,
							// so that one is tried when the font itself has none; without any
							// descriptor the subset program is built but not stored.
							if (fontDescriptor == null)
							{
								PdfCos.PdfCosArray descendantFonts = font[PdfNames.DescendantFonts] as PdfCos.PdfCosArray;

								if (descendantFonts != null)
								{
									PdfCos.PdfCosDictionary descendantFont = descendantFonts[0] as PdfCos.PdfCosDictionary;

									if (descendantFont != null)
									{
										fontDescriptor = descendantFont[PdfNames.FontDescriptor] as PdfCos.PdfCosDictionary;
									}
								}
							}

							if (fontDescriptor != null)
							{
								fontDescriptor[PdfNames.FontName] = new PdfCos.PdfCosName(fontName);

								PdfCos.PdfCosStream fontFileStream = new PdfCos.PdfCosStream();
								fontFileStream.InternalStream = StreamFilters.Deflate(outputBlockStream);
								fontFileStream[PdfNames.Filter] = PdfNames.FlateDecode;
								// Length1 records the size of the subset program before deflation,
								// as FontFile2 streams require.
								fontFileStream[PdfNames.Length1] = new PdfCos.PdfCosNumber(outputBlockStream.Length);
								fontDescriptor[PdfNames.FontFile2] = fontFileStream;

								if (cidSetStream != null)
								{
									PdfCos.PdfCosStream cidSet = new PdfCos.PdfCosStream();
									cidSet.InternalStream = StreamFilters.Deflate(cidSetStream);
									cidSet[PdfNames.Filter] = PdfNames.FlateDecode;
									fontDescriptor[PdfNames.CIDSet] = cidSet;
								}
							}

							// Clearing the internal entry means a later pass over the same font
							// skips it.
							font[InternalNames.TrueTypeParser] = null;
						}
					}
				}
			}

			{
				// Form XObjects carry their own resources, which are finalized recursively with
				// the same visited set.
				PdfCos.PdfCosDictionary xObjects = resources[PdfNames.XObject] as PdfCos.PdfCosDictionary;

				if (xObjects != null)
				{
					string[] xObjectKeys = xObjects.Keys;
					PdfCos.PdfCosName xObjectName = null;

					for (int i = 0; i < xObjectKeys.Length; i++)
					{
						xObjectName = PdfNames.GetMatchingName(xObjectKeys[i]);

						PdfCos.PdfCosDictionary xObject = xObjects[xObjectName] as PdfCos.PdfCosDictionary;

						if (xObject != null)
						{
							if (xObject.GetKeyValueAsString("/Subtype", "") == "/Form")
							{
								PdfCos.PdfCosDictionary formResources = xObject[PdfNames.Resources] as PdfCos.PdfCosDictionary;

								if (formResources != null)
								{
									FinalizeFonts(formResources, processedResources);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Copies seven categories from the first dictionary and then from the second. When both
		/// define the same key in a category, the second one's entry wins, so /F1 present in both
		/// /Font dictionaries ends up as the second's. Other categories are dropped, and /ProcSet
		/// is always a fixed four-name array.
		/// </summary>
		internal static PdfCos.PdfCosDictionary MergeResources(PdfCos.PdfCosDictionary firstResources, PdfCos.PdfCosDictionary secondResources)
		{
			PdfCos.PdfCosDictionary mergedResources = new PdfCos.PdfCosDictionary();

			MergeResourceCategory("/Font", mergedResources, firstResources);
			MergeResourceCategory("/XObject", mergedResources, firstResources);
			MergeResourceCategory("/ExtGState", mergedResources, firstResources);
			MergeResourceCategory("/Shading", mergedResources, firstResources);
			MergeResourceCategory("/Pattern", mergedResources, firstResources);
			MergeResourceCategory("/Properties", mergedResources, firstResources);
			MergeResourceCategory("/ColorSpace", mergedResources, firstResources);

			MergeResourceCategory("/Font", mergedResources, secondResources);
			MergeResourceCategory("/XObject", mergedResources, secondResources);
			MergeResourceCategory("/ExtGState", mergedResources, secondResources);
			MergeResourceCategory("/Shading", mergedResources, secondResources);
			MergeResourceCategory("/Pattern", mergedResources, secondResources);
			MergeResourceCategory("/Properties", mergedResources, secondResources);
			MergeResourceCategory("/ColorSpace", mergedResources, secondResources);

			PdfCos.PdfCosArray procSet = new PdfCos.PdfCosArray();
			procSet.Add(new PdfCos.PdfCosName("/Pdf"));
			procSet.Add(new PdfCos.PdfCosName("/Text"));
			procSet.Add(new PdfCos.PdfCosName("/ImageB"));
			procSet.Add(new PdfCos.PdfCosName("/ImageC"));
			mergedResources["/ProcSet"] = procSet;

			return mergedResources;
		}

		/// <summary>
		/// Returns early when the source or its category is missing. Otherwise it makes sure the
		/// target has a dictionary for the category and assigns every source entry into it,
		/// replacing existing keys. If the source category is not a dictionary, an empty category
		/// dictionary is still created.
		/// </summary>
		private static void MergeResourceCategory(string category, PdfCos.PdfCosDictionary target, PdfCos.PdfCosDictionary source)
		{
			if (source == null)
				return;

			if (source[category] == null)
				return;

			PdfCos.PdfCosName categoryName = PdfNames.GetMatchingName(category);

			PdfCos.PdfCosDictionary targetCategory = target[categoryName] as PdfCos.PdfCosDictionary;

			if (targetCategory == null)
			{
				targetCategory = new PdfCos.PdfCosDictionary();
				target[category] = targetCategory;
			}

			source = source[categoryName] as PdfCos.PdfCosDictionary;

			if (source != null)
			{
				foreach (string key in source.Keys)
				{
					targetCategory[key] = source[key];
				}
			}
		}

		/// <summary>
		/// Checks the dictionary itself, then each /Parent in turn, and returns the first non-null
		/// value or null when the chain ends; for example, a page without /Rotate takes it from the
		/// nearest ancestor that has it. A parent naming itself as its own parent ends the walk
		/// with null.
		/// </summary>
		internal static PdfCos.PdfCosObject GetInheritedValue(PdfCos.PdfCosDictionary dictionary, PdfCos.PdfCosName key)
		{
			PdfCos.PdfCosDictionary parent = null;

			PdfCos.PdfCosObject value = dictionary[key];

			if (value == null)
			{
				parent = dictionary[PdfNames.Parent] as PdfCos.PdfCosDictionary;

				PdfCos.PdfCosDictionary nextParent ;

				while (parent != null)
				{
					value = parent[key];

					if (value != null)
						break;

					nextParent = parent[PdfNames.Parent] as PdfCos.PdfCosDictionary;

					if (nextParent == parent)
					{
						value = null;
						break;
					}

					parent = nextParent;
				}
			}

			return value;
		}
	}
}
