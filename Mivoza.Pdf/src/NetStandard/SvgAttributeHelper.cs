/*
 * Turns SVG attribute text into PDF drawing objects: colours, lengths, pens and brushes, gradients
 * as shading patterns, transforms, images and arc geometry. References such as url(#id) are
 * resolved by stripping the wrapper and scanning the children of each ancestor, and of their defs
 * elements, nearest level first. GetPenAndBrush reads each stroke and fill property through
 * GetInheritedValue, which merges attributes, inline style and document CSS up the ancestor chain.
 * It then parses those values with ParseColor and ParseLength, or builds gradients through
 * FindGradient and CreateGradientFunction. All members are static and keep no state, but
 * FindDefinition and FindGradient write attributes onto the definition nodes they find, so those
 * changes stay in the shared tree.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Mivoza.Pdf.Core.Xml;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.PdfFunctions;

namespace Mivoza.Pdf.NetStandard
{
    internal class SvgAttributeHelper
    {
        /// <summary>
        /// Resolves a reference held in attributeName, such as url(#m1) or #m1, to the element with
        /// that id inside a defs child of the nearest ancestor level that has one; any element name
        /// matches. Returns null when the attribute is missing or nothing matches. When a
        /// definition is found, the node's own mask and transform attributes are written onto it,
        /// overwriting its values, so the shared definition node stays changed for later callers.
        /// </summary>
        internal static XmlNode FindDefinition(XmlNode node, XmlName attributeName)
        {
			XmlNode mask = null;
			XmlName id = new XmlName("id");

			string maskId = null;
			if (node.Attributes.TryGetValue(attributeName, out maskId))
			{
				if (maskId.StartsWith("url("))
				{
					// Strips the url( wrapper: for url(#grad), length 10, Substring(4, 5) yields
					// #grad; the closing parenthesis is taken to be the last character.
					maskId = maskId.Substring(4, maskId.Length - 5);
				}
				if (maskId.StartsWith("#"))
				{
					maskId = maskId.Substring(1);
				}
				// Starts at the parent, so the node's siblings and the children of every higher
				// ancestor are searched, but not the node's own children; the first ancestor level
				// with a match wins.
				for (XmlNode parent = node.ParentNode; parent != null; parent = parent.ParentNode) //search for def in svg
				{
					for (int i = 0; i < parent.ChildNodes.Count; i++)
					{
						if (parent.ChildNodes[i].Name.Value == "defs")
						{
							XmlNode childNode = parent.ChildNodes[i]; //search for mask in defs
							for (int j = 0; j < childNode.ChildNodes.Count; j++)
							{
								string childId = null;
                                childNode.ChildNodes[j].Attributes.TryGetValue(id, out childId);
								// Elements without an id leave childId null and never match,
								// because the wanted id is never null here.
								if (childId == maskId)
								{
									mask = childNode.ChildNodes[j];
									// Ends only the scan of this defs element; the outer loop
									// keeps going, so a match in a later defs at the same level
									// replaces this one.
									break;
								}
							}
						}
					}
					if (mask != null)
					{
						break; //defs found in parent search in upper levels
					}
				}
			}

			XmlName maskName = new XmlName("mask");
			// The definition node is modified in place, so every other element that refers to it
			// sees these copied values too.
			if (mask != null && node.Attributes.ContainsKey(maskName))
			{
				mask.Attributes[maskName] = node.Attributes[maskName];
			}

			XmlName transformName = new XmlName("transform");
			if (mask != null && node.Attributes.ContainsKey(transformName))
			{
				mask.Attributes[transformName] = node.Attributes[transformName];
			}

			return mask;
        }
        
        /// <summary>
        /// Like FindDefinition, but the attribute value is resolved through inheritance. Matches must
        /// have the given element name, either as direct children or inside defs, and no attributes
        /// are copied.
        /// </summary>
        internal static XmlNode FindReferencedElement(XmlNode node, XmlName attributeName, string elementName)
        {
            XmlNode mask = null;
			XmlName id = new XmlName("id");

			// The reference may come from an ancestor or from CSS here; an empty result skips the
			// search and returns null.
			string maskId = GetInheritedValue(node, attributeName);
			if (!string.IsNullOrEmpty(maskId))
			{
				if (maskId.StartsWith("url("))
				{
					maskId = maskId.Substring(4, maskId.Length - 5);
				}
				if (maskId.StartsWith("#"))
				{
					maskId = maskId.Substring(1);
				}
				for (XmlNode parent = node.ParentNode; parent != null; parent = parent.ParentNode) //search for def in svg
				{
					for (int i = 0; i < parent.ChildNodes.Count; i++)
					{
						if (parent.ChildNodes[i].Name.Value == elementName) //as direct child
						{
							string childId = null;
							parent.ChildNodes[i].Attributes.TryGetValue(id, out childId);
							if (childId == maskId)
							{
								mask = parent.ChildNodes[i];
								// This break leaves the loop over the level's children, so a
								// matching direct child ends the scan of that level at once.
								break;
							}
						}

						if (parent.ChildNodes[i].Name.Value == "defs")
						{
							XmlNode childNode = parent.ChildNodes[i]; //search for mask in defs
							for (int j = 0; j < childNode.ChildNodes.Count; j++)
							{
								string childId = null;
								childNode.ChildNodes[j].Attributes.TryGetValue(id, out childId);
                                if (childNode.ChildNodes[j].Name.Value == elementName)
								{
									if (childId == maskId)
									{
										mask = childNode.ChildNodes[j];
										// Leaves only the defs loop; later children at the same
										// level are still scanned and can replace this match.
										break;
									}
								}
							}
						}
					}
					if (mask != null)
					{
						break; //defs found in parent search in upper levels
					}
				}
			}

			return mask;
		}

		/// <summary>
		/// Same resolution as FindReferencedElement with the element name clipPath, except that the
		/// reference is read only from the node's own attribute, without inheritance; returns null
		/// when the attribute is absent or no clipPath with that id exists.
		/// </summary>
		internal static XmlNode FindClipPath(XmlNode node, XmlName attributeName)
        {
            XmlNode clipPath = null;
			XmlName id = new XmlName("id");

			string clipPathId = null;
			if (node.Attributes.TryGetValue(attributeName, out clipPathId))
			{
				if (clipPathId.StartsWith("url("))
				{
					clipPathId = clipPathId.Substring(4, clipPathId.Length - 5);
				}
				if (clipPathId.StartsWith("#"))
				{
					clipPathId = clipPathId.Substring(1);
				}
				for (XmlNode parent = node.ParentNode; parent != null; parent = parent.ParentNode) //search for def in svg
				{
					for (int i = 0; i < parent.ChildNodes.Count; i++)
					{
						if (parent.ChildNodes[i].Name.Value == "clipPath") //as direct child
						{
							string childId = null;
							parent.ChildNodes[i].Attributes.TryGetValue(id, out childId);
							if (childId == clipPathId)
							{
								clipPath = parent.ChildNodes[i];
								break;
							}
						}

						if (parent.ChildNodes[i].Name.Value == "defs")
						{
							XmlNode childNode = parent.ChildNodes[i]; //search for clipPath in defs
							for (int j = 0; j < childNode.ChildNodes.Count; j++)
							{
								string childId = null;
								childNode.ChildNodes[j].Attributes.TryGetValue(id, out childId);
								if (childNode.ChildNodes[j].Name.Value == "clipPath")
								{
									if (childId == clipPathId)
									{
										clipPath = childNode.ChildNodes[j];
										break;
									}
								}
							}
						}
					}
					if (clipPath != null)
					{
						break; //defs found in parent search in upper levels
					}
				}
			}

			return clipPath;
		}

		/// <summary>
		/// Loads a PNG or JPEG image from a data URI or a local file named by the node's attribute,
		/// and attaches a soft mask when a referenced mask element holds a suitable image. Returns
		/// null for http references, missing files, paths outside basePath and unsupported formats.
		/// </summary>
		internal static PdfImage LoadImage(XmlNode node, XmlName attributeName, string basePath)
        {
            PdfImage image = null;

			XmlName id = new XmlName("id");
			string href = null; 
			if (node.Attributes.TryGetValue(attributeName, out href))
			{
				if (href.StartsWith("data"))
				{
					// Splits at the first comma: for data:image/png;base64,... the header is
					// data:image/png;base64 and the rest is the payload. Without a comma, or
					// without base64 in the header, no image is made.
					int commaIndex = href.IndexOf(',');
					if (commaIndex != -1)
					{
						string imageInfo = href.Substring(0, commaIndex);
						string base64 = href.Substring(commaIndex + 1);

						if (imageInfo.IndexOf("base64") != -1)
						{
							// Convert.FromBase64String throws FormatException on a malformed
							// payload, and nothing here catches it.
							MemoryStream streamContent = new MemoryStream(Convert.FromBase64String(base64));

							// The media type is found by substring; a header naming neither PNG
							// nor JPEG leaves image null even though the payload was decoded.
							if (imageInfo.IndexOf("image/png") != -1)
							{
								image = new PdfPngImage(streamContent);
							}

							if (imageInfo.IndexOf("image/jpg") != -1 || imageInfo.IndexOf("image/jpeg") != -1)
							{
								image = new PdfJpegImage(streamContent);
							}
						}
					}
				}
				else if (!href.StartsWith("http"))
				{
					// Without a basePath the href is used as given and no containment check is
					// made.
					bool insideBase = true;
					if (basePath != null)
					{
						// Plain concatenation, so basePath needs a trailing separator: base
						// images/ and href a.png give images/a.png. The joined path is then
						// checked to stay under basePath, which rejects an href such as ../x.png
						// that climbs out.
						href = basePath + href;
						insideBase = IsInsideBasePath(basePath, href);
					}

					if (insideBase && File.Exists(href))
					{
						MemoryStream streamContent = new MemoryStream(File.ReadAllBytes(href));
						// The format comes from the extension, compared case-sensitively; a file
						// ending in .PNG or .gif is read but yields no image.
						if (href.EndsWith(".png"))
						{
							image = new PdfPngImage(streamContent);
						}
						if (href.EndsWith(".jpg") || href.EndsWith(".jpeg"))
						{
							image = new PdfJpegImage(streamContent);
						}
					}
				}


				if (image != null)
				{
					// The mask is resolved through inherited values, so a mask set on an ancestor
					// group applies as well.
					XmlNode mask = FindReferencedElement(node, new XmlName("mask"), "mask");
                    if (mask != null)
					{
						if (mask.ChildNodes.Count > 0)
						{
							if (mask.ChildNodes[0].Name.Value == "image")
							{
								// The mask image is loaded recursively with the same attribute
								// name and base path, so it may itself be a data URI or a file.
								PdfImage maskImage = LoadImage(mask.ChildNodes[0], attributeName, basePath);
								// Only an 8-bit, single-component image is used as a soft mask;
								// anything else is ignored and the image is returned without a
								// mask.
								if (maskImage != null && maskImage.BitsPerComponent == 8)
								{
									if (maskImage.ColorSpace.ColorComponentCount == 1)
									{
										image.Mask = new PdfSoftMask(maskImage);
									}
								}
							}
						}
					}
				}
			}

			return image;
		}

        /// <summary>
        /// Resolves a gradient reference to a linearGradient or radialGradient element, either a
        /// direct child of an ancestor or inside its defs, nearest ancestor first. When the found
        /// gradient has an xlink:href, the link is followed recursively: geometry attributes
        /// present on the referencing gradient are copied onto the referenced one, which is
        /// returned, so its stops are used. A link that resolves to nothing makes the result null.
        /// </summary>
        internal static XmlNode FindGradient(XmlNode node, XmlName attributeName)
        {
			XmlNode gradient = null;
			XmlName id = new XmlName("id");

			string gradientId = null;
			if (node.Attributes.TryGetValue(attributeName, out gradientId))
			{
				if (gradientId.StartsWith("url("))
				{
					gradientId = gradientId.Substring(4, gradientId.Length - 5);
				}
				if (gradientId.StartsWith("#"))
				{
					gradientId = gradientId.Substring(1);
				}
				for (XmlNode parent = node.ParentNode; parent != null; parent = parent.ParentNode) //search for def in svg
				{
					for (int i = 0; i < parent.ChildNodes.Count; i++)
					{
						if (parent.ChildNodes[i].Name.Value == "linearGradient" || parent.ChildNodes[i].Name.Value == "radialGradient")
						{
							string childId = null;
							parent.ChildNodes[i].Attributes.TryGetValue(id, out childId);
							if (childId == gradientId)
							{
								gradient = parent.ChildNodes[i];
								break;
							}
						}

						if (parent.ChildNodes[i].Name.Value == "defs") //search for gradient in defs
						{
							XmlNode childNode = parent.ChildNodes[i];
							for (int j = 0; j < childNode.ChildNodes.Count; j++)
							{
								string childId = null;
								childNode.ChildNodes[j].Attributes.TryGetValue(id, out childId);
								// Non-gradient children of defs are skipped before the id is
								// compared.
								if (childNode.ChildNodes[j].Name.Value != "linearGradient" && childNode.ChildNodes[j].Name.Value != "radialGradient")
								{
									continue;
								}
								if (childId == gradientId)
								{
									gradient = childNode.ChildNodes[j];
									break;
								}
							}
						}
					}
					if (gradient != null)
					{
						break; //defs found in parent search in upper levels
					}
				}
			}

			if (gradient != null)
			{
				XmlName xlinkHref = new XmlName("xlink:href");
				if (gradient.Attributes.ContainsKey(xlinkHref))
				{
					XmlNode hRef = FindGradient(gradient, xlinkHref);
					if (hRef != null)
					{
						// Writes onto the referenced node itself, so the copied coordinates stay
						// there for every later user of that gradient.
						CopyAttributes(gradient, hRef, new string[]{ "gradientUnits", "x1", "y1", "x2", "y2", "cx", "cy", "r", "fx", "fy" });
					}
					gradient = hRef;
				}
			}

			return gradient;
		}

        /// <summary>
        /// Returns true when path, resolved to an absolute path, lies under basePath; an empty
        /// basePath means the current directory.
        /// </summary>
        private static bool IsInsideBasePath(string basePath, string path)
        {
            try
            {
                string baseFull = Path.GetFullPath(basePath.Length > 0 ? basePath : ".");
                // A trailing separator is added so that a base of /img does not count
                // /images/a.png as inside it.
                if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()) && !baseFull.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                {
                    baseFull += Path.DirectorySeparatorChar;
                }
                string full = Path.GetFullPath(path);
                // The comparison ignores case on every platform.
                return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Any failure while resolving either path, such as invalid characters, counts as
                // outside.
                return false;
            }
        }

        /// <summary>
        /// Copies only the names present on source, overwriting the target's values; names absent
        /// on source leave the target unchanged.
        /// </summary>
        private static void CopyAttributes(XmlNode source, XmlNode target, string[] attributeNames)
        {
            for (int i = 0; i < attributeNames.Length; i++)
            {
                XmlName x = new XmlName(attributeNames[i]);
                if (source.Attributes.ContainsKey(x))
                {
                    target.Attributes[x] = source.Attributes[x];
                }
            }
        }

        /// <summary>
        /// Returns a pattern colour for the gradient referenced by the node's own attribute, or
        /// defaultColor if none is found. The element name picks the shading kind, and bounds is
        /// the shape's box used for objectBoundingBox units.
        /// </summary>
        internal static PdfColor GetGradientColor(XmlNode node, XmlName attributeName, PdfVisualRectangle bounds, PdfColor defaultColor)
        {
            PdfColor exitColor = defaultColor;
			XmlNode gradient = FindGradient(node, attributeName);
			if (gradient != null)
			{
				if (gradient.Name.Value == "linearGradient")
				{
					exitColor = CreateLinearGradient(gradient, bounds);
				}
				if (gradient.Name.Value == "radialGradient")
				{
					exitColor = CreateRadialGradient(gradient, bounds);
				}
			}
			return exitColor;
        }


        /// <summary>
        /// Builds an axial shading in RGB, extended past both ends, with its colours from the
        /// stops, wrapped in a shading pattern colour.
        /// </summary>
        private static PdfColor CreateLinearGradient(XmlNode gradientNode, PdfVisualRectangle bounds)
        {
			bool percent;
			// Percentages become fractions: x2="50%" parses to 50 with percent set, giving 0.5.
			// Missing attributes use 0, 0, 1, 1 here, and the division applies under
			// userSpaceOnUse too.
			double x1 = GetLength(gradientNode, new XmlName("x1"), 0, out percent) / (percent ? 100 : 1);
			double y1 = GetLength(gradientNode, new XmlName("y1"), 0, out percent) / (percent ? 100 : 1);
			double x2 = GetLength(gradientNode, new XmlName("x2"), 1, out percent) / (percent ? 100 : 1);
			double y2 = GetLength(gradientNode, new XmlName("y2"), 1, out percent) / (percent ? 100 : 1);

			string unit = "objectBoundingBox";
			// TryGetValue sets unit to null when the attribute is missing, hence the reassignment.
			if (!gradientNode.Attributes.TryGetValue(new XmlName("gradientUnits"), out unit))
			{
				unit = "objectBoundingBox";
			}

			// Fractions map into the box: with Left 10 and Width 200, x1 0 and x2 1 become 10 and
			// 210. Any other unit value leaves the coordinates as parsed.
			if (unit == "objectBoundingBox")
			{
				x1 = bounds.Left + bounds.Width * x1;
				y1 = bounds.Top + bounds.Height * y1;
				x2 = bounds.Left + bounds.Width * x2;
				y2 = bounds.Top + bounds.Height * y2;
			}

			PdfFunction function = CreateGradientFunction(gradientNode);
			PdfAxialShading shading = new PdfAxialShading { ExtendStart = true, ExtendEnd = true, ColorSpace = new PdfRgbColorSpace(), Function = function, StartPoint = new PdfPoint(x1, y1), EndPoint = new PdfPoint(x2, y2) };
			PdfPatternColorSpace patternSpace = new PdfPatternColorSpace(new PdfShadingPattern(shading));
			return new PdfPatternColor(patternSpace);
		}

		/// <summary>
		/// Builds a radial shading from a zero-radius circle at the focus (fx, fy) to a circle of
		/// radius r at the centre (cx, cy), extended on both sides, wrapped in a pattern colour.
		/// </summary>
		private static PdfColor CreateRadialGradient(XmlNode gradientNode, PdfVisualRectangle bounds)
        {
			bool percent;
			double cx = GetLength(gradientNode, new XmlName("cx"), 0, out percent) / (percent ? 100 : 1);
			double cy = GetLength(gradientNode, new XmlName("cy"), 0, out percent) / (percent ? 100 : 1);
			double r = GetLength(gradientNode, new XmlName("r"), 0.5, out percent) / (percent ? 100 : 1);
			double fx = GetLength(gradientNode, new XmlName("fx"), 1, out percent) / (percent ? 100 : 1);
			double fy = GetLength(gradientNode, new XmlName("fy"), 1, out percent) / (percent ? 100 : 1);

			string unit = "objectBoundingBox";
			if (!gradientNode.Attributes.TryGetValue(new XmlName("gradientUnits"), out unit))
			{
				unit = "objectBoundingBox";
			}

			// In box units, cx 0.5 with Left 10 and Width 200 gives 110, and the default r of 0.5
			// gives an end radius of 100.
			if (unit == "objectBoundingBox")
			{
				cx = bounds.Left + bounds.Width * cx;
				cy = bounds.Top + bounds.Height * cy;
				// The radius is scaled by the width only, and the focus maps like the centre.
				r = bounds.Width * r;
				fx = bounds.Left + bounds.Width * fx;
				fy = bounds.Top + bounds.Height * fy;
			}

			PdfFunction function = CreateGradientFunction(gradientNode);
			PdfRadialShading shading = new PdfRadialShading { ExtendStart = true, ExtendEnd = true, ColorSpace = new PdfRgbColorSpace(), Function = function, StartCircleCenter = new PdfPoint(fx, fy), StartCircleRadius = 0, EndCircleCenter = new PdfPoint(cx, cy), EndCircleRadius = r };
			PdfPatternColorSpace patternSpace = new PdfPatternColorSpace(new PdfShadingPattern(shading));
			PdfPatternColor patternColor = new PdfPatternColor(patternSpace);
			return patternColor;
		}

		/// <summary>
		/// Converts the gradient's children into a colour function over 0 to 1. Each child counts
		/// as a stop, giving an offset, with a percentage turned into a fraction and 0 as the
		/// default, and a stop-color, with black as the default.
		/// </summary>
		private static PdfFunction CreateGradientFunction(XmlNode gradientNode)
        {
            PdfFunction function = null;

			List<double> bounds = new List<double>();
			List<PdfColor> colors = new List<PdfColor>();

			bool percent = false;
			for (int i = 0; i < gradientNode.ChildNodes.Count; i++)
			{
				XmlNode child = gradientNode.ChildNodes[i];
				double offset = GetLength(child, new XmlName("offset"), 0, out percent);

				if (percent == true)
				{
					offset = offset / 100;
				}
				bounds.Add(offset);

				PdfColor color = GetColor(child, new XmlName("stop-color"), PdfRgbColor.Black);
				colors.Add(color);
			}

			// At least one child is needed; with none, bounds[0] throws
			// ArgumentOutOfRangeException. Stops that do not start at 0 get a leading copy of the
			// first colour, so the span before the first offset is flat.
			if (bounds[0] > 0) //add initial stop
			{
				bounds.Insert(0, 0);
				colors.Insert(0, colors[0]);
			}

			// Likewise, a trailing copy of the last colour fills the span after the last offset.
			if (bounds[bounds.Count - 1] < 1) //add ending stop
			{
				bounds.Add(1);
				colors.Add(colors[colors.Count - 1]);
			}

			// Two stops after padding need only one linear function (exponent 1) from C0 to C1.
			if (bounds.Count == 2)
			{
				PdfExponentialFunction f = new PdfExponentialFunction();
				f.Exponent = 1;
				f.Domain = new double[] { 0, 1 };
				f.C0 = colors[0].ColorComponents;
				f.C1 = colors[1].ColorComponents;

				function = f;
			}
			else
			{
				// More stops become a stitching function with one linear segment per adjacent
				// pair. Example: offsets 0.2 and 0.8 pad to bounds 0, 0.2, 0.8, 1 with colours c0,
				// c0, c1, c1, giving three segments.
				PdfStitchingFunction f = new PdfStitchingFunction();
				f.Domain = new double[] { 0, 1 };

				List<double> encode = new List<double>();
				for (int i = 0; i < colors.Count - 1; i++)
				{
					PdfExponentialFunction tmp = new PdfExponentialFunction();
					tmp.Exponent = 1;
					tmp.Domain = new double[] { 0, 1 };
					tmp.C0 = colors[i].ColorComponents;
					tmp.C1 = colors[i + 1].ColorComponents;

					f.Functions.Add(tmp);

					// Each segment's input subrange is encoded onto its function's full 0 to 1
					// domain.
					encode.Add(0);
					encode.Add(1);
				}
				f.Encode = encode.ToArray();

				// Stitching bounds are the inner break points only, one fewer than the number of
				// segments; the example keeps 0.2 and 0.8.
				bounds.RemoveAt(bounds.Count - 1);
				bounds.RemoveAt(0);
				f.Bounds = bounds.ToArray();

				function = f;
			}

			return function;
		}

        /// <summary>
        /// Builds the stroke pen and fill brush for a shape from inherited style values. Either
        /// output is null when its paint is none; the pen is also null when the stroke width is 0,
        /// and the brush when fill-opacity is exactly 0.
        /// </summary>
        internal static void GetPenAndBrush(XmlNode node, XmlName strokeName, XmlName fillName, PdfVisualRectangle bounds, out PdfPen pen, out PdfBrush brush)
        {
			// Stroke has no default, so an unset stroke yields no pen, whereas an unset fill falls
			// back to black.
			PdfColor stroke = null;
			string svgStroke = GetInheritedValue(node, strokeName);
			// GetInheritedValue returns an empty string rather than null, so StartsWith can be
			// called directly; a url(...) value means a gradient paint.
			if (svgStroke.StartsWith("url")) //color is actually a gradient
			{
				stroke = GetGradientColor(node, strokeName, bounds, null);
			}
			else
			{
				stroke = ParseColor(svgStroke, null);
			}

			string svgStrokeSize = GetInheritedValue(node, new XmlName("stroke-width"));
			// The width is 1 only when no stroke-width is set; a value that is set but does not
			// parse gives 0 from ParseLength and therefore no pen.
			double strokeSize = 1;
			if (svgStrokeSize.Length > 0)
			{
				strokeSize = ParseLength(svgStrokeSize, strokeSize);
			}

			string cap = GetInheritedValue(node, new XmlName("stroke-linecap"));
			// Unset or unrecognised cap and join values keep Flat and Miter.
			PdfLineCap lineCap = PdfLineCap.Flat;
			if (cap.Length > 0)
			{
				lineCap = ParseLineCap(cap, lineCap);
			}

			string join = GetInheritedValue(node, new XmlName("stroke-linejoin"));
			PdfLineJoin lineJoin = PdfLineJoin.Miter;
			if (join.Length > 0)
			{
                lineJoin = ParseLineJoin(join, lineJoin);
			}

			string svgDashOffset = GetInheritedValue(node, new XmlName("stroke-dashoffset"));
			double dashOffset = 0;
			if (svgDashOffset.Length > 0)
			{
                // An unparsable offset leaves dashOffset at 0, which TryParse writes on failure.
                double.TryParse(svgDashOffset, NumberStyles.Float, CultureInfo.InvariantCulture, out dashOffset);
			}

			string svgDashArray = GetInheritedValue(node, new XmlName("stroke-dasharray"));
			double[] dashArray = null;
			if (svgDashArray.Length > 0)
			{
				List<double> _dashArray = new List<double>(8);
				// Splits on commas only: 5,3 gives [5, 3]. Pieces that do not parse, such as a
				// space-separated 5 3 read as one piece, are dropped, which can leave an empty
				// array.
				string[] dashArrayStrPieces = svgDashArray.Split(new char[] { ',' });
				double dashValue = 0;
				for (int i = 0; i < dashArrayStrPieces.Length; i++)
				{
					if (double.TryParse(dashArrayStrPieces[i], NumberStyles.Float, CultureInfo.InvariantCulture, out dashValue))
					{
						_dashArray.Add(dashValue);
					}
				}
				dashArray = _dashArray.ToArray();
			}

			PdfColor fillColor = PdfRgbColor.Black;
			string svgFill = GetInheritedValue(node, fillName);
			if (svgFill.StartsWith("url")) //color is actually a gradient
			{
				fillColor = GetGradientColor(node, fillName, bounds, null);
			}
			else
			{
				fillColor = ParseColor(svgFill, PdfRgbColor.Black);
			}

			// Only 0 has an effect here, removing the brush; an unparsable value counts as 1.
			string svgFillOpacity = GetInheritedValue(node, new XmlName("fill-opacity"));
			double fillOpacity = 1;
			if (svgFillOpacity.Length > 0)
			{
				if (!double.TryParse(svgFillOpacity, NumberStyles.Float, CultureInfo.InvariantCulture, out fillOpacity))
				{
					fillOpacity = 1;
				}
			}

			if (fillOpacity == 0)
			{
				fillColor = null;
			}

			// Pattern colours, which come from gradients, need the pattern brush and pen types;
			// other colours use the plain ones.
			brush = fillColor != null ? fillColor.ColorSpace.Type != PdfColorSpaceType.Pattern ? new PdfBrush(fillColor) : new PdfPatternBrush(fillColor as PdfPatternColor) : null;
            if (stroke != null && strokeSize != 0)
            {
                pen = stroke.ColorSpace.Type != PdfColorSpaceType.Pattern ? new PdfPen(stroke, strokeSize) : new PdfPatternPen(stroke as PdfPatternColor, strokeSize);
            }
            else
            {
                pen = null;
            }

			// Cap, join and dash settings are applied only when a pen exists.
			if (pen != null)
			{
				pen.LineCap = lineCap;
				pen.LineJoin = lineJoin;
				pen.DashOffset = dashOffset;
				pen.DashPattern = dashArray;
			}
		}

        /// <summary>
        /// Maps an SVG linecap keyword by exact, case-sensitive match; butt and any unknown value
        /// return defaultValue unchanged.
        /// </summary>
        internal static PdfLineCap ParseLineCap(string value, PdfLineCap defaultValue)
        {
            switch (value)
            {
                case "butt": { break; }
                case "round": { defaultValue = PdfLineCap.Round; break; }
                case "square": { defaultValue = PdfLineCap.Square; break; }
            }
            return defaultValue;
        }

        /// <summary>
        /// Maps an SVG linejoin keyword by exact, case-sensitive match; miter and any unknown value
        /// return defaultValue unchanged.
        /// </summary>
        internal static PdfLineJoin ParseLineJoin(string value, PdfLineJoin defaultValue)
        {
            switch (value)
            {
                case "miter": { break; }
                case "round": { defaultValue = PdfLineJoin.Round; break; }
                case "bevel": { defaultValue = PdfLineJoin.Bevel; break; }
            }
            return defaultValue;
        }

        /// <summary>
        /// Delegates with 0 as the default and discards the percentage flag.
        /// </summary>
        internal static double ParseLength(string value, double defaultValue)
        {
			bool b;
			return ParseLength(value, 0, out b);
        }

        /// <summary>
        /// Parses a number with an optional percent sign and unit into points. A trailing % is
        /// removed first and reported through isPercentage, but the number is not divided by 100,
        /// so callers do that. Units are then stripped: cm and mm convert at 72 points per inch
        /// (2.54 cm or 25.4 mm per inch), in at 72, and pt, px and em are taken unchanged. Example:
        /// 2.54cm gives 2.54 × 28.3465, about 72.
        /// </summary>
        internal static double ParseLength(string value, double defaultValue, out bool isPercentage)
        {
            isPercentage = false;

			double val = defaultValue;
			double factor = 1;

			value = value.Trim();

			if (value.EndsWith("%"))
			{
				isPercentage = true;
				value = value.Substring(0, value.Length - 1);
			}
			if (value.EndsWith("cm"))
			{
				factor = 28.346456692913385;
				value = value.Substring(0, value.Length - 2);
			}
			else if (value.EndsWith("mm"))
			{
				factor = 2.834645669291339;
				value = value.Substring(0, value.Length - 2);
			}
			else if (value.EndsWith("in"))
			{
				factor = 72; //72 pt = 1 in
				value = value.Substring(0, value.Length - 2);
			}
			else if (value.EndsWith("pt"))
			{
				value = value.Substring(0, value.Length - 2);
			}
			else if (value.EndsWith("px"))
			{
				value = value.Substring(0, value.Length - 2);
			}
			else if (value.EndsWith("em"))
			{
			   value = value.Substring(0, value.Length - 2);
			}

			// TryParse writes 0 to val on failure, so text such as auto returns 0 rather than
			// defaultValue.
			double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out val);
			return val * factor;
		}

        /// <summary>
        /// Reads attributeName from the node itself, without inheritance, and discards the
        /// percentage flag.
        /// </summary>
        internal static double GetLength(XmlNode node, XmlName attributeName, double defaultValue)
        {
			bool valueInPercentage = false;
			return GetLength(node, attributeName, defaultValue, out valueInPercentage);
        }

        /// <summary>
        /// Returns defaultValue with isPercentage false when the attribute is missing; when it is
        /// present the result comes from ParseLength and is 0 if it does not parse.
        /// </summary>
        internal static double GetLength(XmlNode node, XmlName attributeName, double defaultValue, out bool isPercentage)
        {
            isPercentage = false;
			double value = defaultValue;

			string attr = null;
			if (node.Attributes.TryGetValue(attributeName, out attr))
			{
				value = ParseLength(attr, defaultValue, out isPercentage);
			}

			return value;
		}

        /// <summary>
        /// Reads a colour from the node's own attribute: a missing attribute gives defaultColor and
        /// none gives null.
        /// </summary>
        internal static PdfColor GetColor(XmlNode node, XmlName attributeName, PdfColor defaultColor)
        {
			PdfColor color = defaultColor;

			string attr = null;
			if (node.Attributes.TryGetValue(attributeName, out attr))
			{
				color = ParseColor(attr, color);
			}

			return color;
		}

        /// <summary>
        /// Parses hex, rgb(...) and named colours into RGB. Returns null for none, and defaultColor
        /// for an empty value or anything unrecognised.
        /// </summary>
        internal static PdfColor ParseColor(string value, PdfColor defaultColor)
        {
            PdfColor color = defaultColor;

            value = value.Trim();

			if (value == "none")
			{
				color = null;
			}
			else if (value != "")
			{
				if (value.StartsWith("#"))
				{
					int r = 0;
					int g = 0;
					int b = 0;
					// Seven characters (#rrggbb) read two hex digits per channel; any other length
					// reads one digit each from the first three. A digit that fails to parse
					// leaves that channel at 0.
					int bits = value.Length == 7 ? 2 : 1;
					int.TryParse(value.Substring(1, bits), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out r);
					int.TryParse(value.Substring(1 + bits, bits), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out g);
					int.TryParse(value.Substring(1 + 2 * bits, bits), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out b);
					if (bits == 1)
					{
						// The short form doubles each digit: #f0a gives r 15*16+15 = 255, g 0 and
						// b 10*16+10 = 170.
						r = r * 16 + r;
						g = g * 16 + g;
						b = b * 16 + b;
					}
					color = new PdfRgbColor((byte)r, (byte)g, (byte)b);
				}
				else if (value.StartsWith("rgb"))
                {
					// Removes rgb and the parentheses, then splits on commas: rgb(255, 0, 128)
					// gives three pieces, and integer parsing accepts the surrounding spaces. Any
					// count other than three keeps defaultColor, and a non-integer piece such as
					// 50% becomes 0.
					value = value.Substring(3);
					value = value.Replace("(", "");
					value = value.Replace(")", "");

					string[] colorPieces = value.Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries);
					if (colorPieces.Length == 3)
					{
						int r = 0;
						int.TryParse(colorPieces[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out r);
						int g = 0;
						int.TryParse(colorPieces[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out g);
						int b = 0;
						int.TryParse(colorPieces[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out b);
						color = new PdfRgbColor((byte)r, (byte)g, (byte)b);
					}
				}
				else if (value == "aliceblue")
				{
					color = new PdfRgbColor(240, 248, 255);
				}
				else if (value == "antiquewhite")
				{
					color = new PdfRgbColor(250, 235, 215);
				}
				else if (value == "aqua")
				{
					color = new PdfRgbColor(0, 255, 255);
				}
				else if (value == "aquamarine")
				{
					color = new PdfRgbColor(127, 255, 212);
				}
				else if (value == "azure")
				{
					color = new PdfRgbColor(240, 255, 255);
				}
				else if (value == "beige")
				{
					color = new PdfRgbColor(245, 245, 220);
				}
				else if (value == "bisque")
				{
					color = new PdfRgbColor(255, 228, 196);
				}
				else if (value == "black")
				{
					color = new PdfRgbColor(0, 0, 0);
				}
				else if (value == "blanchedalmond")
				{
					color = new PdfRgbColor(255, 235, 205);
				}
				else if (value == "blue")
				{
					color = new PdfRgbColor(0, 0, 255);
				}
				else if (value == "blueviolet")
				{
					color = new PdfRgbColor(138, 43, 226);
				}
				else if (value == "brown")
				{
					color = new PdfRgbColor(165, 42, 42);
				}
				else if (value == "burlywood")
				{
					color = new PdfRgbColor(222, 184, 135);
				}
				else if (value == "cadetblue")
				{
					color = new PdfRgbColor(95, 158, 160);
				}
				else if (value == "chartreuse")
				{
					color = new PdfRgbColor(127, 255, 0);
				}
				else if (value == "chocolate")
				{
					color = new PdfRgbColor(210, 105, 30);
				}
				else if (value == "coral")
				{
					color = new PdfRgbColor(255, 127, 80);
				}
				else if (value == "cornflowerblue")
				{
					color = new PdfRgbColor(100, 149, 237);
				}
				else if (value == "cornsilk")
				{
					color = new PdfRgbColor(255, 248, 220);
				}
				else if (value == "crimson")
				{
					color = new PdfRgbColor(220, 20, 60);
				}
				else if (value == "cyan")
				{
					color = new PdfRgbColor(0, 255, 255);
				}
				else if (value == "darkblue")
				{
					color = new PdfRgbColor(0, 0, 139);
				}
				else if (value == "darkcyan")
				{
					color = new PdfRgbColor(0, 139, 139);
				}
				else if (value == "darkgoldenrod")
				{
					color = new PdfRgbColor(184, 134, 11);
				}
				else if (value == "darkgray")
				{
					color = new PdfRgbColor(169, 169, 169);
				}
				else if (value == "darkgreen")
				{
					color = new PdfRgbColor(0, 100, 0);
				}
				else if (value == "darkgrey")
				{
					color = new PdfRgbColor(169, 169, 169);
				}
				else if (value == "darkkhaki")
				{
					color = new PdfRgbColor(189, 183, 107);
				}
				else if (value == "darkmagenta")
				{
					color = new PdfRgbColor(139, 0, 139);
				}
				else if (value == "darkolivegreen")
				{
					color = new PdfRgbColor(85, 107, 47);
				}
				else if (value == "darkorange")
				{
					color = new PdfRgbColor(255, 140, 0);
				}
				else if (value == "darkorchid")
				{
					color = new PdfRgbColor(153, 50, 204);
				}
				else if (value == "darkred")
				{
					color = new PdfRgbColor(139, 0, 0);
				}
				else if (value == "darksalmon")
				{
					color = new PdfRgbColor(233, 150, 122);
				}
				else if (value == "darkseagreen")
				{
					color = new PdfRgbColor(143, 188, 143);
				}
				else if (value == "darkslateblue")
				{
					color = new PdfRgbColor(72, 61, 139);
				}
				else if (value == "darkslategray")
				{
					color = new PdfRgbColor(47, 79, 79);
				}
				else if (value == "darkslategrey")
				{
					color = new PdfRgbColor(47, 79, 79);
				}
				else if (value == "darkturquoise")
				{
					color = new PdfRgbColor(0, 206, 209);
				}
				else if (value == "darkviolet")
				{
					color = new PdfRgbColor(148, 0, 211);
				}
				else if (value == "deeppink")
				{
					color = new PdfRgbColor(255, 20, 147);
				}
				else if (value == "deepskyblue")
				{
					color = new PdfRgbColor(0, 191, 255);
				}
				else if (value == "dimgray")
				{
					color = new PdfRgbColor(105, 105, 105);
				}
				else if (value == "dimgrey")
				{
					color = new PdfRgbColor(105, 105, 105);
				}
				else if (value == "dodgerblue")
				{
					color = new PdfRgbColor(30, 144, 255);
				}
				else if (value == "firebrick")
				{
					color = new PdfRgbColor(178, 34, 34);
				}
				else if (value == "floralwhite")
				{
					color = new PdfRgbColor(255, 250, 240);
				}
				else if (value == "forestgreen")
				{
					color = new PdfRgbColor(34, 139, 34);
				}
				else if (value == "fuchsia")
				{
					color = new PdfRgbColor(255, 0, 255);
				}
				else if (value == "gainsboro")
				{
					color = new PdfRgbColor(220, 220, 220);
				}
				else if (value == "ghostwhite")
				{
					color = new PdfRgbColor(248, 248, 255);
				}
				else if (value == "gold")
				{
					color = new PdfRgbColor(255, 215, 0);
				}
				else if (value == "goldenrod")
				{
					color = new PdfRgbColor(218, 165, 32);
				}
				else if (value == "gray")
				{
					color = new PdfRgbColor(128, 128, 128);
				}
				else if (value == "green")
				{
					color = new PdfRgbColor(0, 128, 0);
				}
				else if (value == "greenyellow")
				{
					color = new PdfRgbColor(173, 255, 47);
				}
				else if (value == "grey")
				{
					color = new PdfRgbColor(128, 128, 128);
				}
				else if (value == "honeydew")
				{
					color = new PdfRgbColor(240, 255, 240);
				}
				else if (value == "hotpink")
				{
					color = new PdfRgbColor(255, 105, 180);
				}
				else if (value == "indianred")
				{
					color = new PdfRgbColor(205, 92, 92);
				}
				else if (value == "indigo")
				{
					color = new PdfRgbColor(75, 0, 130);
				}
				else if (value == "ivory")
				{
					color = new PdfRgbColor(255, 255, 240);
				}
				else if (value == "khaki")
				{
					color = new PdfRgbColor(240, 230, 140);
				}
				else if (value == "lavender")
				{
					color = new PdfRgbColor(230, 230, 250);
				}
				else if (value == "lavenderblush")
				{
					color = new PdfRgbColor(255, 240, 245);
				}
				else if (value == "lawngreen")
				{
					color = new PdfRgbColor(124, 252, 0);
				}
				else if (value == "lemonchiffon")
				{
					color = new PdfRgbColor(255, 250, 205);
				}
				else if (value == "lightblue")
				{
					color = new PdfRgbColor(173, 216, 230);
				}
				else if (value == "lightcoral")
				{
					color = new PdfRgbColor(240, 128, 128);
				}
				else if (value == "lightcyan")
				{
					color = new PdfRgbColor(224, 255, 255);
				}
				else if (value == "lightgoldenrodyellow")
				{
					color = new PdfRgbColor(250, 250, 210);
				}
				else if (value == "lightgray")
				{
					color = new PdfRgbColor(211, 211, 211);
				}
				else if (value == "lightgreen")
				{
					color = new PdfRgbColor(144, 238, 144);
				}
				else if (value == "lightgrey")
				{
					color = new PdfRgbColor(211, 211, 211);
				}
				else if (value == "lightpink")
				{
					color = new PdfRgbColor(255, 182, 193);
				}
				else if (value == "lightsalmon")
				{
					color = new PdfRgbColor(255, 160, 122);
				}
				else if (value == "lightseagreen")
				{
					color = new PdfRgbColor(32, 178, 170);
				}
				else if (value == "lightskyblue")
				{
					color = new PdfRgbColor(135, 206, 250);
				}
				else if (value == "lightslategray")
				{
					color = new PdfRgbColor(119, 136, 153);
				}
				else if (value == "lightslategrey")
				{
					color = new PdfRgbColor(119, 136, 153);
				}
				else if (value == "lightsteelblue")
				{
					color = new PdfRgbColor(176, 196, 222);
				}
				else if (value == "lightyellow")
				{
					color = new PdfRgbColor(255, 255, 224);
				}
				else if (value == "lime")
				{
					color = new PdfRgbColor(0, 255, 0);
				}
				else if (value == "limegreen")
				{
					color = new PdfRgbColor(50, 205, 50);
				}
				else if (value == "linen")
				{
					color = new PdfRgbColor(250, 240, 230);
				}
				else if (value == "magenta")
				{
					color = new PdfRgbColor(255, 0, 255);
				}
				else if (value == "maroon")
				{
					color = new PdfRgbColor(128, 0, 0);
				}
				else if (value == "mediumaquamarine")
				{
					color = new PdfRgbColor(102, 205, 170);
				}
				else if (value == "mediumblue")
				{
					color = new PdfRgbColor(0, 0, 205);
				}
				else if (value == "mediumorchid")
				{
					color = new PdfRgbColor(186, 85, 211);
				}
				else if (value == "mediumpurple")
				{
					color = new PdfRgbColor(147, 112, 219);
				}
				else if (value == "mediumseagreen")
				{
					color = new PdfRgbColor(60, 179, 113);
				}
				else if (value == "mediumslateblue")
				{
					color = new PdfRgbColor(123, 104, 238);
				}
				else if (value == "mediumspringgreen")
				{
					color = new PdfRgbColor(0, 250, 154);
				}
				else if (value == "mediumturquoise")
				{
					color = new PdfRgbColor(72, 209, 204);
				}
				else if (value == "mediumvioletred")
				{
					color = new PdfRgbColor(199, 21, 133);
				}
				else if (value == "midnightblue")
				{
					color = new PdfRgbColor(25, 25, 112);
				}
				else if (value == "mintcream")
				{
					color = new PdfRgbColor(245, 255, 250);
				}
				else if (value == "mistyrose")
				{
					color = new PdfRgbColor(255, 228, 225);
				}
				else if (value == "moccasin")
				{
					color = new PdfRgbColor(255, 228, 181);
				}
				else if (value == "navajowhite")
				{
					color = new PdfRgbColor(255, 222, 173);
				}
				else if (value == "navy")
				{
					color = new PdfRgbColor(0, 0, 128);
				}
				else if (value == "oldlace")
				{
					color = new PdfRgbColor(253, 245, 230);
				}
				else if (value == "olive")
				{
					color = new PdfRgbColor(128, 128, 0);
				}
				else if (value == "olivedrab")
				{
					color = new PdfRgbColor(107, 142, 35);
				}
				else if (value == "orange")
				{
					color = new PdfRgbColor(255, 165, 0);
				}
				else if (value == "orangered")
				{
					color = new PdfRgbColor(255, 69, 0);
				}
				else if (value == "orchid")
				{
					color = new PdfRgbColor(218, 112, 214);
				}
				else if (value == "palegoldenrod")
				{
					color = new PdfRgbColor(238, 232, 170);
				}
				else if (value == "palegreen")
				{
					color = new PdfRgbColor(152, 251, 152);
				}
				else if (value == "paleturquoise")
				{
					color = new PdfRgbColor(175, 238, 238);
				}
				else if (value == "palevioletred")
				{
					color = new PdfRgbColor(219, 112, 147);
				}
				else if (value == "papayawhip")
				{
					color = new PdfRgbColor(255, 239, 213);
				}
				else if (value == "peachpuff")
				{
					color = new PdfRgbColor(255, 218, 185);
				}
				else if (value == "peru")
				{
					color = new PdfRgbColor(205, 133, 63);
				}
				else if (value == "pink")
				{
					color = new PdfRgbColor(255, 192, 203);
				}
				else if (value == "plum")
				{
					color = new PdfRgbColor(221, 160, 221);
				}
				else if (value == "powderblue")
				{
					color = new PdfRgbColor(176, 224, 230);
				}
				else if (value == "purple")
				{
					color = new PdfRgbColor(128, 0, 128);
				}
				else if (value == "red")
				{
					color = new PdfRgbColor(255, 0, 0);
				}
				else if (value == "rosybrown")
				{
					color = new PdfRgbColor(188, 143, 143);
				}
				else if (value == "royalblue")
				{
					color = new PdfRgbColor(65, 105, 225);
				}
				else if (value == "saddlebrown")
				{
					color = new PdfRgbColor(139, 69, 19);
				}
				else if (value == "salmon")
				{
					color = new PdfRgbColor(250, 128, 114);
				}
				else if (value == "sandybrown")
				{
					color = new PdfRgbColor(244, 164, 96);
				}
				else if (value == "seagreen")
				{
					color = new PdfRgbColor(46, 139, 87);
				}
				else if (value == "seashell")
				{
					color = new PdfRgbColor(255, 245, 238);
				}
				else if (value == "sienna")
				{
					color = new PdfRgbColor(160, 82, 45);
				}
				else if (value == "silver")
				{
					color = new PdfRgbColor(192, 192, 192);
				}
				else if (value == "skyblue")
				{
					color = new PdfRgbColor(135, 206, 235);
				}
				else if (value == "slateblue")
				{
					color = new PdfRgbColor(106, 90, 205);
				}
				else if (value == "slategray")
				{
					color = new PdfRgbColor(112, 128, 144);
				}
				else if (value == "slategrey")
				{
					color = new PdfRgbColor(112, 128, 144);
				}
				else if (value == "snow")
				{
					color = new PdfRgbColor(255, 250, 250);
				}
				else if (value == "springgreen")
				{
					color = new PdfRgbColor(0, 255, 127);
				}
				else if (value == "steelblue")
				{
					color = new PdfRgbColor(70, 130, 180);
				}
				else if (value == "tan")
				{
					color = new PdfRgbColor(210, 180, 140);
				}
				else if (value == "teal")
				{
					color = new PdfRgbColor(0, 128, 128);
				}
				else if (value == "thistle")
				{
					color = new PdfRgbColor(216, 191, 216);
				}
				else if (value == "tomato")
				{
					color = new PdfRgbColor(255, 99, 71);
				}
				else if (value == "turquoise")
				{
					color = new PdfRgbColor(64, 224, 208);
				}
				else if (value == "violet")
				{
					color = new PdfRgbColor(238, 130, 238);
				}
				else if (value == "wheat")
				{
					color = new PdfRgbColor(245, 222, 179);
				}
				else if (value == "white")
				{
					color = new PdfRgbColor(255, 255, 255);
				}
				else if (value == "whitesmoke")
				{
					color = new PdfRgbColor(245, 245, 245);
				}
				else if (value == "yellow")
				{
					color = new PdfRgbColor(255, 255, 0);
				}
				else if (value == "yellowgreen")
				{
					color = new PdfRgbColor(154, 205, 50);
				}
			}
			return color;
		}

        /// <summary>
        /// Parses the transform list in the node's own attribute into a PdfMatrix. Returns null
        /// when the attribute is absent; otherwise it starts from a default-constructed matrix and
        /// applies each recognised command in turn.
        /// </summary>
        internal static PdfMatrix GetTransform(XmlNode node, XmlName attributeName)
        {
			PdfMatrix matrix = null;

			string transform = null;
			if (node.Attributes.TryGetValue(attributeName, out transform))
			{
				matrix = new PdfMatrix();

				// Splitting on parentheses alternates names and argument lists: translate(10,20)
				// scale(2) gives translate, 10,20, scale, 2. The loop takes them in pairs, so a
				// trailing name without arguments is ignored, and unknown names such as skewX are
				// skipped.
				string[] svgTransformations = transform.Split(new char[] { '(', ')' }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < svgTransformations.Length - 1; i += 2)
				{
					string command = svgTransformations[i].Trim();

					if (command == "translate")
					{
						string[] translateArgs = svgTransformations[i + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
						// A missing y stays 0, so translate(5) moves only along x.
						double x = 0, y = 0;
						double.TryParse(translateArgs[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x);
						if (translateArgs.Length > 1)
						{
							double.TryParse(translateArgs[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
						}
						matrix.Translate(x, y);
					}
					else if (command == "rotate")
					{
						string[] translateArgs = svgTransformations[i + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
						double rotation = 0;
						// Only the first argument, the angle, is read; optional centre arguments
						// are ignored.
						double.TryParse(translateArgs[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out rotation);
						matrix.Rotate(rotation);
					}
					else if (command == "scale")
					{
						string[] translateArgs = svgTransformations[i + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
						double x = 0, y = 0;
						double.TryParse(translateArgs[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x);
						// y starts as x, so scale(2) scales both axes by 2.
						y = x;
						if (translateArgs.Length > 1)
						{
							double.TryParse(translateArgs[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
						}
						matrix.Scale(x, y);

					}
					else if (command == "matrix")
					{
						// The six arguments are read in the order they appear, passed to the
						// PdfMatrix constructor, and combined into the running matrix.
						string[] matrixArgs = svgTransformations[i + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);

						double m11 = 0;
						double.TryParse(matrixArgs[0], NumberStyles.Float, CultureInfo.InvariantCulture, out m11);
						double m12 = 0;
						double.TryParse(matrixArgs[1], NumberStyles.Float, CultureInfo.InvariantCulture, out m12);
						double dx = 0;
						double.TryParse(matrixArgs[2], NumberStyles.Float, CultureInfo.InvariantCulture, out dx);
						double m21 = 0;
						double.TryParse(matrixArgs[3], NumberStyles.Float, CultureInfo.InvariantCulture, out m21);
						double m22 = 0;
						double.TryParse(matrixArgs[4], NumberStyles.Float, CultureInfo.InvariantCulture, out m22);
						double dy = 0;
						double.TryParse(matrixArgs[5], NumberStyles.Float, CultureInfo.InvariantCulture, out dy);
						matrix.Multiply(new PdfMatrix(m11, m12, dx, m21, m22, dy));
					}
				}
			}

			return matrix;
		}

        /// <summary>
        /// Finds the effective value of a property by walking from the node up through its
        /// ancestors. At each level it adds the attribute itself, then the node's inline Style,
        /// then document CSS for its class and then for its element name, never overwriting keys
        /// found nearer the node. It stops at the first level where the property is known, and
        /// returns an empty string, never null, when no level defines it.
        /// </summary>
        internal static string GetInheritedValue(XmlNode node, XmlName attributeName)
        {
            string attr = "";

            Dictionary<string, string> style = new Dictionary<string, string>();

            XmlName nameCssClass = new XmlName("class");

            for (XmlNode parent = node; parent != null; parent = parent.ParentNode)
            {
                //check directive
                if (parent.Attributes.TryGetValue(attributeName, out attr))
                {
                    // The attribute goes in first, so at a given level it outranks inline style
                    // and CSS, which only fill keys that are still missing.
                    style[attributeName.Value] = attr;
                }

                Dictionary<string, string> tmp_style = parent.Style;
                if (tmp_style != null)
                {
                    foreach (KeyValuePair<string, string> prop in tmp_style)  //add prop from local style dictionary
                    {
                        if (!style.ContainsKey(prop.Key))
                        {
                            style[prop.Key] = prop.Value;
                        }
                    }
                }

                if (parent.Document.Css != null)
                {
                    string className = null;
                    // The whole class attribute, prefixed with a dot, is the CSS key: class="a"
                    // looks up .a.
                    if (parent.Attributes.TryGetValue(nameCssClass, out className))
                    {
                        if (parent.Document.Css.ContainsKey("." + className))
                        {
                            foreach (KeyValuePair<string, string> prop in parent.Document.Css["." + className])  //add "class = " props from css dictionary
                            {
                                if (!style.ContainsKey(prop.Key))
                                {
                                    style[prop.Key] = prop.Value;
                                }
                            }
                        }
                    }

                    if (parent.Document.Css.ContainsKey(parent.Name.Value))
                    {
                        foreach (KeyValuePair<string, string> prop in parent.Document.Css[parent.Name.Value])  //add prop from "node name" css dictionary
                        {
                            if (!style.ContainsKey(prop.Key))
                            {
                                style[prop.Key] = prop.Value;
                            }
                        }
                    }
                }

                // Other properties collected along the way are discarded and only attributeName is
                // returned. A failed lookup sets attr to null, which becomes an empty string
                // below.
                if (style.TryGetValue(attributeName.Value, out attr))
                {
                    break;
                }
            }

            if (attr == null)
            {
                attr = "";
            }
            return attr;
        }

        /// <summary>
        /// Converts an SVG endpoint arc into centre form and returns six values: the x and y radii
        /// (possibly enlarged), the centre x and y, the start angle and the sweep angle, both in
        /// degrees. Rotation is the ellipse's x-axis rotation in degrees; largeArc and sweep are
        /// the SVG flags.
        /// </summary>
        internal static double[] GetArcCenterForm(PdfPoint startPoint, PdfPoint endPoint, double radiusX, double radiusY, double rotation, bool largeArc, bool sweep)
        {
            double[] values = new double[6];
			
			double x1 = startPoint.X;
			double y1 = startPoint.Y;
			double x2 = endPoint.X;
			double y2 = endPoint.Y;

			double halfChordX = (x1 - x2) / 2;
			double halfChordY = (y1 - y2) / 2;
			double _phi = (rotation * Math.PI) / 180;
			double cos_phi = Math.Cos(_phi);
			double sin_phi = Math.Sin(_phi);
			// Rotates half the chord by minus the rotation into the ellipse's own axes, where the
			// centre can be solved as for an axis-aligned ellipse.
			double translated_x = cos_phi * halfChordX + sin_phi * halfChordY;
			double translated_y = -sin_phi * halfChordX + cos_phi * halfChordY;

			radiusX = Math.Abs(radiusX);
			radiusY = Math.Abs(radiusY);
			double _rx = radiusX * radiusX;
			double _ry = radiusY * radiusY;
			double _translated_x = translated_x * translated_x;
			double _translated_y = translated_y * translated_y;

			// Above 1 the radii cannot span the two points, so both are scaled by the square root
			// until the chord just fits. Example: from (0,0) to (2,0) with radii 0.5, the factor
			// is 1/0.25 = 4 and both radii become 1.
			double factor = _translated_x / _rx + _translated_y / _ry;
			if (factor > 1)
			{
				radiusX = Math.Sqrt(factor) * radiusX;
				radiusY = Math.Sqrt(factor) * radiusY;

				_rx = radiusX * radiusX;
				_ry = radiusY * radiusY;
			}

			// Of the two possible centres, the sign picks the one that matches the requested
			// large-arc and sweep combination.
			double signal = largeArc == sweep ? -1 : 1;
			double prod = (_rx * _ry - _rx * _translated_y - _ry * _translated_x) / (_rx * _translated_y + _ry * _translated_x);
			// Clamped at 0 because rounding after rescaling can make it slightly negative. In the
			// example it is exactly 0, so the centre is the chord midpoint (1, 0).
			prod = prod < 0 ? 0 : prod;
			double coef = signal * Math.Sqrt(prod);
			double factorized_x = coef * (radiusX * translated_y / radiusY);
			double factorized_y = coef * -(radiusY * translated_x / radiusX);

			double midPoint_x = (x1 + x2) / 2;
			double midPoint_y = (y1 + y2) / 2;
			// The centre offset is rotated back by the rotation and added to the chord midpoint.
			double center_x = midPoint_x + (cos_phi * factorized_x - sin_phi * factorized_y);
			double center_y = midPoint_y + (sin_phi * factorized_x + cos_phi * factorized_y);
			double subtraction_x1center = (translated_x - factorized_x);
			double subtraction_y1center = (translated_y - factorized_y);
			double subtraction_x2center = (-translated_x - factorized_x);
			double subtraction_y2center = (-translated_y - factorized_y);
			double module = Math.Sqrt((subtraction_x1center * subtraction_x1center + subtraction_y1center * subtraction_y1center));
			double produtc = subtraction_x1center;
			// The start angle runs from the x axis to the start point's offset from the centre,
			// signed by its y component: in the example the offset is (-1, 0), giving 180.
			double angle_start = (subtraction_y1center < 0 ? -1 : 1) * Math.Acos(produtc / module);
			angle_start = (angle_start * 180) / Math.PI;

			module = Math.Sqrt((subtraction_x1center * subtraction_x1center + subtraction_y1center * subtraction_y1center) * (subtraction_x2center * subtraction_x2center + subtraction_y2center * subtraction_y2center));
			produtc = subtraction_x1center * subtraction_x2center + subtraction_y1center * subtraction_y2center;
			// The sweep angle is the angle between the start and end offsets, signed by their
			// cross product; in the example it is 180.
			double angle = (subtraction_x1center * subtraction_y2center - subtraction_y1center * subtraction_x2center < 0 ? -1 : 1) * Math.Acos(produtc / module);
			angle = (angle * 180) / Math.PI;

			// The sweep flag fixes the direction: without it a positive angle becomes negative, so
			// the example returns -180, and with it a negative angle becomes positive.
			if (!sweep && angle > 0)
			{
				angle -= 360;
			}
			else if (sweep && angle < 0)
			{
				angle += 360;
			}
			// The remainder keeps both angles between -360 and 360 while keeping their sign.
			angle = angle % 360;
			angle_start = angle_start % 360;

			values[0] = radiusX;
			values[1] = radiusY;
			values[2] = center_x;
			values[3] = center_y;
			values[4] = angle_start;
			values[5] = angle;

			return values;
		}

    }
}
