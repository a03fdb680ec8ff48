/*
 * Renders a parsed SVG document into this form XObject's PDF content, at most once per instance.
 * The root element sets the form's bounding box. When the root has a viewBox, it also sets a
 * uniform scale and an inner form the size of the viewBox. The remaining elements are walked
 * depth-first: a begin step saves state and applies any transform or clip, a draw step emits the
 * element's drawing, then come the children, then an end step restores the state. Percentages are
 * resolved against a reference size, which a nested svg replaces for its own subtree. Path data
 * and clip paths share one character-by-character tokenizer that turns SVG path strings into
 * PdfPath calls.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Xml;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Mivoza.Pdf.Graphics.Svg
{
    /// <summary>
    /// Represents SVG drawings and графики.
    /// </summary>
	public partial class PdfSvgDrawing : PdfFormXObject
	{		
		/// <summary>
		/// Becomes true as soon as RenderSvgDrawing starts its work, before any drawing is done.
		/// </summary>
		internal bool IsRendered
		{
			get
			{
				return isRendered;
			}
		}

        /// <summary>
        /// Рендерит SVG.
        /// </summary>
		public void RenderSvgDrawing()
		{
			if ( !isRendered )
			{
				// The flag is set before RenderRoot runs. A second call therefore does nothing,
				// and a call made after a render that threw part way does not retry.
				isRendered = true;
				RenderRoot( svgDocument.Root );
			}
		}

		private void RenderRoot( XmlNode root )
		{
			// These stay 0 unless a viewBox with at least four entries is present. A zero width or
			// height then turns off the viewBox scaling further down.
			double x = 0;
			double y = 0;
			double width = 0;
			double height = 0;
			bool is_width_percents = false;
			bool is_height_percents = false;
			// A missing or zero width gives 0 here, and the fallback below then replaces it with
			// the viewBox width.
			double outerWidth = SvgAttributeHelper.GetLength( root, names.GetName("width"), 0, out is_width_percents );
			double outerHeight = SvgAttributeHelper.GetLength( root, names.GetName("height"), 0, out is_height_percents );
			string viewbox_string = "";
			bool viewbox_exists = root.Attributes.TryGetValue( names.GetName("viewBox"), out viewbox_string );
			// The check relies on the lookup leaving the string null when there is no viewBox
			// attribute.
			if ( viewbox_string != null )
			{
				// Spaces and commas both separate values and empty entries are dropped, so "0 0
				// 100 50" and "0,0,100,50" read the same. An entry that fails to parse leaves its
				// value at 0.
				string[] viewbox_values = viewbox_string.Split( new char[] {' ', ','}, StringSplitOptions.RemoveEmptyEntries );
				// With fewer than four numbers the whole viewBox is ignored.
				if ( viewbox_values.Length >= 4 )
				{
					bool x_converted = double.TryParse( viewbox_values[0], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out x );
					bool width_converted = double.TryParse( viewbox_values[2], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out width );
					bool y_converted = double.TryParse( viewbox_values[1], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out y );
					bool height_converted = double.TryParse( viewbox_values[3], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out height );
				}
			}
			if ( outerWidth <= 0 )
			{
				// The extent is the viewBox width itself, so a viewBox of "10 0 110 50" gives an
				// implied width of 110.
				outerWidth = width;
			}
			else
			{
				if ( is_width_percents )
				{
					// A percentage is taken of the viewBox width, so width="50%" with viewBox "0 0
					// 110 50" gives 55. Without a viewBox it resolves to 0, and nothing is
					// rendered.
					outerWidth =  outerWidth * width / 100;
				}
			}
			// Height follows the same rules as width, measured against the viewBox height.
			if ( outerHeight <= 0 )
			{
				outerHeight = height;
			}
			else
			{
				if ( is_height_percents )
				{
					outerHeight =  outerHeight * height / 100;
				}
			}
			// Without a positive extent on both axes the drawing stays empty: no bounding box is
			// set and the content stream is left untouched.
			if ( outerWidth > 0 && outerHeight > 0 )
			{
				// The bounding box runs from the origin to the outer size, e.g. [0 0 200 100] for
				// width 200 and height 100.
				PdfCosArray bbox = new PdfCosArray(new double[]{ 0, 0, outerWidth, outerHeight } );
				base.contentStreamContainer[ PdfNames.BBox ] = bbox;
				// The form's content stream is replaced by a new block stream before the
				// coordinate space is set on it, so earlier content is no longer used by this
				// form.
				this.Graphics.ContentStream.InternalStream = new PdfBlockStream();
				Mivoza.Pdf.NetStandard.GraphicsHelper.SetVisualCoordinateSpace( this.Graphics.ContentStream.InternalStream, 0, 0, outerWidth, outerHeight,0 );
				PdfGraphics graphics = this.Graphics;
				PdfSize original_size = new PdfSize( outerWidth, outerHeight );
				// With a usable viewBox the content is scaled uniformly to fit the outer size and
				// drawn into an inner form of the viewBox size. For example, outer 200x100 with
				// viewBox "0 0 100 80" gives scale min(2, 1.25) = 1.25.
				if ( width > 0 && height > 0 )
				{
					double scale = Math.Min( outerWidth / width, outerHeight / height );
					this.Graphics.ScaleTransform( scale, scale );
					PdfFormXObject clipfo = new PdfFormXObject( width, height );
					this.Graphics.DrawFormXObject( clipfo, 0, 0, clipfo.Width, clipfo.Height );
					// From here on, children draw into the inner form. Its graphics are shifted by
					// the viewBox origin so that (minX, minY) lands at the form's corner, and
					// children resolve percentages against the viewBox extent.
					graphics = clipfo.Graphics;
					graphics.TranslateTransform( -x, -y );
					original_size = new PdfSize( clipfo.Width, clipfo.Height );
				}
				// Only the root's children go through RenderNode, so the root itself gets no begin
				// or end step.
				for ( int i=0; i<root.ChildNodes.Count; i++ )
				{
					RenderNode( graphics, root.ChildNodes[i], original_size );
				}
			}
		}

		/// <summary>
		/// Visits one node and its subtree in document order and passes the reference size
		/// downward. The size returned by DrawElement applies to this node's children only; each
		/// sibling receives the caller's unchanged value.
		/// </summary>
		private void RenderNode( PdfGraphics graphics, XmlNode node, PdfSize referenceSize )
		{

			// Character data is skipped here; text content is drawn by DrawTextElement reading the
			// text element's children.
			if ( node.Type == XmlNodeType.Text )
			{
				return;
			}
			// defs and clipPath subtrees produce no output where they appear and are reached only
			// through use references and clip-path lookups. These checks compare the full name,
			// while the dispatch below uses the local name.
			if ( node.Name.Value == "defs" || node.Name.Value == "clipPath" )
			{
				return;
			}
			// A use element is replaced by the node it references, so that node's attributes and
			// children are drawn and the use element's own attributes are not applied. A null
			// result skips the element.
			if ( node.Name.Value == "use" )
			{
                node = Mivoza.Pdf.NetStandard.SvgAttributeHelper.FindDefinition( node, names.GetName("xlink:href"));
			}
			if ( node != null )
			{
				// Begin and End must stay paired around the children, because Begin may push
				// graphics state and a clip that End pops. Each child's drawing sits inside
				// whatever transform and clip its ancestors pushed.
				BeginElement( graphics, node );
				referenceSize =  DrawElement( graphics, node, referenceSize );
				for ( int i=0; i<node.ChildNodes.Count; i++ )
				{
					RenderNode( graphics, node.ChildNodes[i], referenceSize );
				}
				EndElement( graphics, node );
			}
		}

		private void BeginElement( PdfGraphics graphics, XmlNode node )
		{
			// Names without a case, such as tspan or unknown elements, change no state, and their
			// children are still visited. Polygon shares the polyline begin step.
			string name = node.Name.LocalName;
			switch ( name )
			{
				case "line":
					BeginLine( graphics, node );
					break;
				case "ellipse":
					BeginEllipse( graphics, node );
					break;
				case "polyline":
					BeginPolyline( graphics, node );
					break;
				case "polygon":
					BeginPolyline( graphics, node );
					break;
				case "path":
					BeginPath( graphics, node );
					break;
				case "image":
					BeginImage( graphics, node );
					break;
				case "text":
					BeginText( graphics, node );
					break;
				case "circle":
					BeginCircle(graphics, node );
					break;
				case "rect":
					BeginRect( graphics, node );
					break;
				case "g":
					BeginGroup( graphics, node );
					break;
				case "svg":
					BeginSvg( graphics, node );
					break;
			}
		}

		private PdfSize DrawElement( PdfGraphics graphics, XmlNode node, PdfSize referenceSize )
		{
			// Only svg replaces the reference size; every other case returns the size it was
			// given. g has no case because a group draws nothing itself.
			string name = node.Name.LocalName;
			switch ( name )
			{
				case "line":
					DrawLineElement( graphics, node );
					break;
				case "ellipse":
					DrawEllipseElement( graphics, node );
					break;
				case "polyline":
					DrawPolylineElement( graphics, node, false );
					break;
				case "polygon":
					DrawPolylineElement( graphics, node, true );
					break;
				case "path":
					DrawPathElement( graphics, node );
					break;
				case "image":
					DrawImageElement( graphics, node );
					break;
				case "text":
					DrawTextElement( graphics, node, referenceSize );
					break;
				case "circle":
					DrawCircleElement( graphics, node );
					break;
				case "rect":
					DrawRectElement( graphics, node, referenceSize );
					break;
				case "svg":
					referenceSize = DrawSvgElement( graphics, node, referenceSize );
					break;
			}
			return referenceSize;
		}

		private void EndElement( PdfGraphics graphics, XmlNode node )
		{
			// Mirrors BeginElement case for case, so any state saved at the start of an element is
			// restored at its end.
			string name = node.Name.LocalName;
			switch ( name )
			{
				case "line":
					EndLine( graphics, node );
					break;
				case "ellipse":
					EndEllipse( graphics, node );
					break;
				case "polyline":
					EndPolyline( graphics, node );
					break;
				case "polygon":
					EndPolyline( graphics, node );
					break;
				case "path":
					EndPath( graphics, node );
					break;
				case "image":
					EndImage( graphics, node );
					break;
				case "text":
					EndText( graphics, node );
					break;
				case "circle":
					EndCircle( graphics, node );
					break;
				case "rect":
					EndRect( graphics, node );
					break;
				case "g":
					EndGroup( graphics, node );
					break;
				case "svg":
					EndSvg( graphics, node );
					break;
			}
		}

		private void BeginGroup( PdfGraphics graphics, XmlNode node )
		{
			// Groups always save state, unlike leaf elements, so EndGroup can restore without
			// checking. The transform is multiplied in before the clip is set, so clip-path
			// coordinates are read in the group's transformed space.
			graphics.SaveGraphicsState();
			PdfMatrix pdfMatrix = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetTransform( node, names.GetName("transform") );
			if ( pdfMatrix != null )
			{
				graphics.MultiplyTransform( pdfMatrix.M11, pdfMatrix.M12, pdfMatrix.M21, pdfMatrix.M22, pdfMatrix.TX, pdfMatrix.TY );
			}
			XmlNode clip_path = Mivoza.Pdf.NetStandard.SvgAttributeHelper.FindClipPath( node, names.GetName("clip-path") );
			if ( clip_path != null )
			{
				ApplyClipPath( graphics, node, clip_path );
			}
		}

		private void EndGroup( PdfGraphics graphics, XmlNode node )
		{
			// Pops the state pushed by BeginGroup, dropping the group's transform and clip
			// together.
			graphics.RestoreGraphicsState();
		}

		private void BeginSvg( PdfGraphics graphics, XmlNode node )
		{
			// Saves state for EndSvg and applies any clip-path. The placement, box clip and
			// viewBox mapping done afterwards in DrawSvgElement happen inside this same saved
			// state, so EndSvg undoes them as well.
			graphics.SaveGraphicsState();
            XmlNode clip_path = Mivoza.Pdf.NetStandard.SvgAttributeHelper.FindClipPath( node, names.GetName("clip-path") );
			if ( clip_path != null )
			{
				ApplyClipPath( graphics, node, clip_path );
			}
		}

		/// <summary>
		/// Moves to the nested svg's x and y and clips to its width and height, then maps its
		/// viewBox into that box following preserveAspectRatio. Percentages are resolved against
		/// the reference size, and a missing width or height is 100% of it. It returns the viewBox
		/// extent, or the width and height when there is none, as the size its children use for
		/// percentages.
		/// </summary>
		private PdfSize DrawSvgElement( PdfGraphics graphics, XmlNode node, PdfSize referenceSize )
		{
			// x and y default to 0. Each percentage is scaled by the matching axis of the
			// reference size, so x="25%" in a 400-wide reference gives 100.
			bool x_percents = false;
            double x = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( node, names.GetName("x"), 0, out x_percents );
			if ( x_percents )
			{
				x = x * referenceSize.Width / 100;
			}
			bool y_percents = false;
            double y = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( node, names.GetName("y"), 0, out y_percents );
			if ( y_percents )
			{
				y = y * referenceSize.Height / 100;
			}
			bool width_percents = false;
            double boxWidth = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( node, names.GetName("width"), referenceSize.Width, out width_percents );
			if ( width_percents )
			{
				boxWidth = boxWidth * referenceSize.Width / 100;
			}
			bool height_percents = false;
            double boxHeight = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( node, names.GetName("height"), referenceSize.Height, out height_percents );
			if ( height_percents )
			{
				boxHeight = boxHeight * referenceSize.Height / 100;
			}
			// The translation comes before the clip, so the clip rectangle is laid out at the box
			// origin in the moved space.
			graphics.TranslateTransform( x, y );
			PdfPath pdfPath = new PdfPath();
			pdfPath.AddRectangle( 0, 0, boxWidth, boxHeight );
			graphics.SetClip( pdfPath );
			string viewbox_string = "";
            bool viewbox_exists = node.Attributes.TryGetValue(names.GetName("viewBox"), out viewbox_string);
			if ( viewbox_string != null )
			{
				// As for the root, empty entries are dropped, so "0, 0, 100, 50" yields four values;
				// indexes 0 to 3 are read without a length check, so the viewBox must contain at
				// least four numbers.
				string[] strVectors = viewbox_string.Split( new char[]{' ', ','}, StringSplitOptions.RemoveEmptyEntries );
				double minX = 0;
                bool x_converted = double.TryParse( strVectors[0], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out minX );
				double minY = 0; 
                bool width_converted = double.TryParse( strVectors[1], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out minY );
				double width = 0;
                bool y_converted = double.TryParse( strVectors[2], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out width );
				double height = 0;
				bool height_converted = double.TryParse( strVectors[3], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out height );
				// A viewBox without positive width and height has no further effect. The box keeps
				// only its translation and clip, and its own size becomes the children's reference
				// size.
				if ( width > 0 && height > 0)
				{
					double contentWidth = width;
					double contentHeight = height;
					bool defaultPreserveAspectRatio = true;
					string preserveAspectRatio = "";
					bool preserveAspectRatio_exists = node.Attributes.TryGetValue(names.GetName("preserveAspectRatio"), out preserveAspectRatio);
					// A missing attribute means the SVG default, "xMidYMid meet".
					if ( !preserveAspectRatio_exists )
					{
						preserveAspectRatio = "xMidYMid";
					}
					if ( preserveAspectRatio != null )
					{
						// Tokens are split on single spaces only, so a double space yields an
						// empty token. Three or more tokens are read as a leading keyword, then
						// align, then meetOrSlice. Two tokens are either defer plus align, or
						// align plus meetOrSlice. One token is the align value alone.
						string[] tokens = preserveAspectRatio.Split(new char[]{' '} );
						string align = "none";
						string meetOrSlice = "meet";
						if ( tokens.Length >= 3 )
						{
							align = tokens[1].Trim();
							meetOrSlice = tokens[2].Trim();
						}
						else if ( tokens.Length == 2 )
						{
							if ( tokens[0].Trim() == "defer" )
							{
								align = tokens[1].Trim();
							}
							else
							{
								align = tokens[0].Trim();
								meetOrSlice = tokens[1].Trim();
							}
						}
						else if ( tokens.Length == 1 )
						{
							align = tokens[0].Trim();
						}
						// Any align other than none or empty keeps the aspect ratio with one
						// uniform scale. Otherwise defaultPreserveAspectRatio stays true and the
						// stretch below is used. An attribute that is present but empty gives
						// align "" and is stretched too.
						if ( align != "none" && align != "" )
						{
							defaultPreserveAspectRatio = false;
							// scaleX and scaleY are the factors that would fill the box on each
							// axis. meet takes the smaller, so all content fits; any other
							// meetOrSlice value is treated as slice and takes the larger, so the
							// box is covered.
							double boxRatio = boxWidth / boxHeight;
							double viewBoxRatio = contentWidth / contentHeight;
							double scaleX = boxWidth / contentWidth;
							double scaleY = boxHeight / contentHeight;
							if ( viewBoxRatio > boxRatio )
							{
								// When the viewBox is relatively wider than the box, meet is
								// limited by the width and leaves spare room vertically, so only
								// the Y part of align moves the content. Example: box 200x200 with
								// viewBox 100x50 gives scale min(2, 4) = 2 and content height 100;
								// a YMid align moves it down (200 - 100) / 2 = 50.
								if ( meetOrSlice == "meet" )
								{
									double scale = Math.Min( scaleX, scaleY );
									if ( align == "xMinYMin" || align == "xMidYMin" || align == "xMaxYMin" ) 
                                    {} 
                                    else if ( align == "xMinYMid" || align == "xMidYMid" || align == "xMaxYMid" )
									{
										graphics.TranslateTransform( 0, ( boxHeight - scale * contentHeight ) / 2 );
									}
									else if ( align == "xMinYMax" || align == "xMidYMax" || align == "xMaxYMax" )
									{
										graphics.TranslateTransform( 0, boxHeight - scale * contentHeight );
									}
									// Scaling follows the translation, so the offsets above are in
									// box units, not viewBox units.
									graphics.ScaleTransform( scale, scale );
								}
								else
								{
									// Slice is limited by the height and overflows horizontally,
									// so only the X part of align applies. With the same box and
									// viewBox, scale max(2, 4) = 4 makes the content 400 wide, and
									// xMid shifts it by (200 - 400) / 2 = -100; the clip trims
									// both sides.
									double scale = Math.Max( scaleX, scaleY );
									if ( align == "xMinYMin" || align == "xMinYMid" || align == "xMinYMax" ) 
                                    {} 
                                    else if ( align == "xMidYMin" || align == "xMidYMid" || align == "xMidYMax" )
									{
										graphics.TranslateTransform( ( boxWidth - scale * contentWidth ) / 2, 0 );
									} 
                                    else if ( align == "xMaxYMin" || align == "xMaxYMid" || align == "xMaxYMax" )
									{
										graphics.TranslateTransform( boxWidth - scale * contentWidth, 0 );
									}
									graphics.ScaleTransform( scale, scale);
								}
							}
							else
							{
								// Here the viewBox is relatively as wide as the box or narrower:
								// meet aligns along X and slice along Y. An xMin or yMin align, or
								// an align that is none of the nine values, leaves the offset at 0
								// but still scales.
								if ( meetOrSlice == "meet" )
								{
									double scale = Math.Min( scaleX, scaleY );
									if ( align == "xMidYMin" || align == "xMidYMid" || align == "xMidYMax" )
									{
										graphics.TranslateTransform( ( boxWidth - scale * contentWidth ) / 2, 0 );
									} 
                                    else if ( align == "xMaxYMin" || align == "xMaxYMid" || align == "xMaxYMax" )
									{
										graphics.TranslateTransform( boxWidth - scale * contentWidth, 0 );
									}
									graphics.ScaleTransform( scale, scale );
								}
								else
								{
									double scale = Math.Max( scaleX, scaleY );
									if ( align == "xMinYMin" || align == "xMidYMin" || align == "xMaxYMin" ) 
                                    {}
									else if ( align == "xMinYMid" || align == "xMidYMid" || align == "xMaxYMid" )
									{
										graphics.TranslateTransform( 0, ( boxHeight - scale * contentHeight ) / 2 );
									} 
                                    else if ( align == "xMinYMax" || align == "xMidYMax" || align == "xMaxYMax" )
									{
										graphics.TranslateTransform( 0, boxHeight - scale * contentHeight );
									}
									graphics.ScaleTransform( scale, scale );
								}
							}
						}
					}
					// With "none", the viewBox is stretched independently on each axis to fill the
					// box.
					if ( defaultPreserveAspectRatio )
					{
						// For example, box 200x100 with viewBox width and height 100 scales by 2
						// horizontally and 1 vertically.
						graphics.ScaleTransform( boxWidth / width, boxHeight / height );
					}
					// As for the root, the viewBox origin is moved to the box origin, and children
					// resolve percentages against the viewBox extent.
					graphics.TranslateTransform( -minX, -minY );
					boxWidth = width;
					boxHeight = height;
				}
			}
			return new PdfSize( boxWidth, boxHeight );
		}

		private void EndSvg( PdfGraphics graphics, XmlNode node )
		{
			// Restores the state saved by BeginSvg, undoing the nested svg's translation, clip and
			// viewBox scaling together.
			graphics.RestoreGraphicsState();
		}

		private void BeginRect( PdfGraphics graphics, XmlNode node )
		{
			// Leaf elements push state only when they carry a transform or a clip-path.
			SaveStateForElement( graphics, node );
		}

		private void DrawRectElement( PdfGraphics graphics, XmlNode node, PdfSize referenceSize )
		{
			// Position and size accept percentages of the reference size, e.g. width="50%" in a
			// 300-wide reference gives 150; missing values are 0.
			bool x_percents = false;
            double x = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( node, names.GetName("x"), 0, out x_percents);
			if ( x_percents )
			{
				x = x * referenceSize.Width / 100;
			}
			bool y_percents = false;
            double y = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( node, names.GetName("y"), 0, out y_percents );
			if ( y_percents )
			{
				y = y * referenceSize.Height / 100;
			}
			bool width_percents = false;
            double width = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength ( node, names.GetName("width"), 0, out width_percents );
			if ( width_percents )
			{
				width = width * referenceSize.Width / 100;
			}
			bool height_percents = false;
            double height = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( node, names.GetName("height"), 0, out height_percents );
			if ( height_percents )
			{
				height = height * referenceSize.Height / 100;
			}
            // The corner radii are read without the percentage flag, so no reference-size scaling
            // applies to them.
            double rx = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( node, names.GetName("rx"), 0 );
            double ry = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( node, names.GetName("ry"), 0 );
			PdfPen pen = null;
			PdfBrush brush = null;
            // Pen and brush are resolved before the size check, with the rectangle's own box
            // passed in.
            Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetPenAndBrush(node, names.GetName("stroke"), names.GetName("fill"), new PdfVisualRectangle( x, y, width, height ), out pen, out brush );
			// A zero or negative width or height draws nothing.
			if ( width > 0 && height > 0 )
			{
				// A missing radius copies the other, and each radius is clamped to half its side.
				// Example: width 40, height 20 and rx 30 give ry 30, then rx 20 and ry 10, and
				// DrawRoundRectangle receives 40 and 20, twice the radii.
				if ( rx > 0 || ry > 0 )
				{
					if ( rx <= 0 )
					{
						rx = ry;
					}
					if ( ry <= 0 )
					{
						ry = rx;
					}
					if ( rx > width / 2 )
					{
						rx = width / 2;
					}
					if ( ry > height / 2 )
					{
						ry = height / 2;
					}
					graphics.DrawRoundRectangle( pen, brush, x, y, width, height, rx * 2, ry * 2 );
				} 
				else
				{
					graphics.DrawRectangle( pen, brush, x, y, width, height );
				}
			}
		}

		private void EndRect( PdfGraphics graphics, XmlNode node )
		{
			RestoreStateForElement( graphics, node );
		}

		private void BeginCircle( PdfGraphics graphics, XmlNode node )
		{
			SaveStateForElement( graphics, node );
		}

		private void DrawCircleElement( PdfGraphics graphics, XmlNode node )
		{
            // Centre and radius are plain lengths without percentage resolution. The bounding
            // square starts at (cx - r, cy - r) with side 2r, so cx 50, cy 40, r 10 gives (40, 30,
            // 20, 20).
            double x = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( node, names.GetName("cx"), 0 );
            double y = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( node, names.GetName("cy"), 0 );
            double r = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( node, names.GetName("r"), 0 );
			PdfPen pen = null;
			PdfBrush brush = null;
            Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetPenAndBrush(node, names.GetName("stroke"), names.GetName("fill"), new PdfVisualRectangle( x - r, y - r, 2 * r, 2 * r ), out pen, out brush );
			// A zero or missing radius draws nothing.
			if ( r > 0 )
			{
				graphics.DrawEllipse( pen, brush, x - r, y - r, 2 * r, 2 * r );
			}
		}

		private void EndCircle( PdfGraphics graphics, XmlNode node )
		{
			RestoreStateForElement( graphics, node );
		}

		private void BeginEllipse( PdfGraphics graphics, XmlNode node )
		{
			SaveStateForElement( graphics, node );
		}

		private void DrawEllipseElement( PdfGraphics graphics, XmlNode node )
		{
            // The box is centred on (cx, cy) and measures 2rx by 2ry; the same box goes to the
            // paint lookup and to DrawEllipse.
            double x = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( node, names.GetName("cx"), 0 );
            double y = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( node, names.GetName("cy"), 0 );
            double rx = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( node, names.GetName("rx"), 0 );
            double ry = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( node, names.GetName("ry"), 0 );
			PdfPen pen = null;
			PdfBrush brush = null;
            Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetPenAndBrush(node, names.GetName("stroke"), names.GetName("fill"), new PdfVisualRectangle( x - rx, y - ry, 2 * rx, 2 * ry ), out pen, out brush );
			if ( rx > 0 )
			{
				graphics.DrawEllipse( pen, brush, x - rx, y - ry, 2 * rx, 2 * ry );
			}
		}

		private void EndEllipse( PdfGraphics graphics, XmlNode node )
		{
			RestoreStateForElement( graphics, node );
		}

		private void BeginLine( PdfGraphics graphics, XmlNode node )
		{
			SaveStateForElement( graphics, node );
		}

		private void DrawLineElement( PdfGraphics graphics, XmlNode node )
		{
            double x1 = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( node, names.GetName("x1"), 0 );
            double y1 = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( node, names.GetName("y1"), 0 );
            double x2 = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( node, names.GetName("x2"), 0 );
            double y2 = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( node, names.GetName("y2"), 0 );
			// The box is built from the smaller and larger endpoint on each axis. So (10, 30) to
			// (50, 5) gives (10, 5, 40, 25), whichever end comes first.
			double minX = Math.Min( x1, x2 );
			double maxX = Math.Max( x1, x2 );
			double minY = Math.Min( y1, y2 );
			double maxY = Math.Max( y1, y2 );
			PdfPen pen = null;
			PdfBrush brush = null;
            Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetPenAndBrush(node, names.GetName("stroke"), names.GetName("fill"), new PdfVisualRectangle( minX, minY, maxX - minX, maxY - minY ), out pen, out brush );
			// Only the pen is passed; any fill resolved for a line is not drawn.
			graphics.DrawLine( pen, x1, y1, x2, y2 );
		}

		private void EndLine( PdfGraphics graphics, XmlNode node )
		{
			RestoreStateForElement( graphics, node );
		}

		private void BeginPolyline( PdfGraphics graphics, XmlNode node )
		{
			SaveStateForElement( graphics, node );
		}

		private void DrawPolylineElement( PdfGraphics graphics, XmlNode node, bool closed )
		{
			// Builds one path from the points attribute, then strokes and fills it; polygon
			// differs only by closing the subpath.
			PdfPath pdfPath = new PdfPath();
			string text = "";
            if (node.Attributes.ContainsKey(names.GetName("points")))
			{
                text = node.Attributes[names.GetName("points")];
			}
			// Each whitespace-separated token is one point, with x before the comma and y after
			// it. A token without a comma gets y 0, and a number that fails to parse becomes 0. A
			// missing points attribute gives an empty path.
			string[] array = text.Split( new char[]{' ', '\t', '\r', '\n'}, StringSplitOptions.RemoveEmptyEntries );
			bool isFirstPoint = true;
			for ( int i = 0; i<array.Length; i++ )
			{
				string[] coordinates = array[i].Split( new char[]{','} );
				double x = 0;
				bool xParsed = double.TryParse( coordinates[0], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out x );
				double y = 0;
				if ( coordinates.Length > 1 )
				{
					bool yParsed = double.TryParse( coordinates[1], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out y );
				}
				// The first point starts the subpath, and each later point adds a straight
				// segment.
				if ( isFirstPoint )
				{
					pdfPath.StartSubpath( x, y );
					isFirstPoint = false;
				}
				else
				{
					pdfPath.AddLineTo( x, y );
				}
			}
			if ( closed )
			{
				pdfPath.CloseSubpath();
			}
			PdfPen line_pen = null;
			PdfBrush fill_brush = null;
            // Paint is resolved against the finished path's bounds, so this must come after all
            // points are added.
            Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetPenAndBrush(node, names.GetName("stroke"), names.GetName("fill"), pdfPath.Bounds, out line_pen, out fill_brush );
			graphics.DrawPath( line_pen, fill_brush, pdfPath );
		}

		private void EndPolyline( PdfGraphics graphics, XmlNode node )
		{
			RestoreStateForElement( graphics, node );
		}

		private void BeginPath( PdfGraphics graphics, XmlNode node )
		{
			SaveStateForElement( graphics, node );
		}

		private void DrawPathElement( PdfGraphics graphics, XmlNode node )
		{
            // Stroke and fill opacity are inherited values. A plain number is used as is and a
            // percentage is divided by 100, so "50%" gives 0.5. A missing value keeps full opacity
            // 1.
            string strOpacity = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetInheritedValue(node, names.GetName("stroke-opacity"));
			double opacity = 1;
			if ( strOpacity.Length > 0 )
			{
				bool isRelative = false;
                opacity = Mivoza.Pdf.NetStandard.SvgAttributeHelper.ParseLength( strOpacity, opacity, out isRelative );
				if ( isRelative )
				{
					opacity /= 100;
				}
			}
            string strFillOpacity = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetInheritedValue(node, names.GetName("fill-opacity"));
			double fillOpacity = 1;
			if ( strFillOpacity.Length > 0 )
			{
				bool isRelative = false;
                fillOpacity = Mivoza.Pdf.NetStandard.SvgAttributeHelper.ParseLength( strFillOpacity, fillOpacity, out isRelative );
				if ( isRelative )
				{
					fillOpacity /= 100;
				}
			}
			PdfExtendedGraphicState extendedGraphicsState = null;
			// An extended graphics state is created only when an opacity is below 1. This is the
			// only place in the drawing where alpha is set.
			if ( opacity < 1 || fillOpacity < 1 )
			{
				extendedGraphicsState = new PdfExtendedGraphicState();
				extendedGraphicsState.StrokeAlpha = opacity;
				extendedGraphicsState.FillAlpha = fillOpacity;
			}
			string pathData = "";
            if (node.Attributes.ContainsKey(names.GetName("d")))
			{
                pathData = node.Attributes[names.GetName("d")];
			}
			// An empty or missing d attribute draws nothing.
			if ( pathData.Length == 0 )
			{
				return;
			}
			PdfPath path = new PdfPath();
			AddPathData( path, pathData );
			PdfPen line_pen = null;
			PdfBrush fill_brush = null;
            Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetPenAndBrush(node, names.GetName("stroke"), names.GetName("fill"), path.Bounds, out line_pen, out fill_brush );
			// The alpha state is set inside its own save and restore, so it applies to this path
			// only and not to siblings drawn later.
			if ( extendedGraphicsState != null )
			{
				graphics.SaveGraphicsState();
				graphics.SetExtendedGraphicState( extendedGraphicsState );
			}
			graphics.DrawPath( line_pen, fill_brush, path );
			if ( extendedGraphicsState != null )
			{
				graphics.RestoreGraphicsState();
			}
		}

		private void AddPathData( PdfPath path, string pathData )
		{
			// Scans the path data one character at a time and passes each command, with the
			// numbers collected for it, to AddPathCommand. A number is built from its digits,
			// divided by fractionDivisor and given the pending sign. It is stored in values when a
			// separator, command letter, Z or the end of input follows. A command is emitted only
			// when the next letter or Z arrives, or at the end, so all its numbers are gathered
			// first. Characters that match no case are ignored.
			char c = '\0';
			// values is reused for every command, with numberLastIndex reset to 0 after each
			// emission; GrowValues enlarges it when one command has more numbers than fit.
			double[] values = new double[65536];
			int numberLastIndex = 0;
			bool is_number = false;
			bool is_exponent = false;
			double exponent = 0;
			double number = 0;
			int sign = 1;
			double fractionDivisor = 1;
			bool is_fraction = false;
			for ( int i=0; i<pathData.Length; i++ ) 
			{
				// On a command letter, the pending number is stored, the previous command is
				// emitted and the letter becomes current. At the first letter c is still '\0',
				// which AddPathCommand ignores, so numbers before any command are dropped.
				if ( pathData[i] == 'M' || pathData[i] == 'm' || pathData[i] == 'L' || pathData[i] == 'l' || pathData[i] == 'H' || pathData[i] == 'h' || pathData[i] == 'V' || pathData[i] == 'v' || pathData[i] == 'C' || pathData[i] == 'c' || pathData[i] == 'S' || pathData[i] == 's' || pathData[i] == 'Q' || pathData[i] == 'q' || pathData[i] == 'T' || pathData[i] == 't' || pathData[i] == 'A' || pathData[i] == 'a' )
				{
					if ( is_number )
					{
						// The flush applies sign and fraction, so "-12.5" arrives as number 125
						// with sign -1 and fractionDivisor 10, giving -12.5. With an exponent, the
						// mantissa held in exponent is multiplied by a power of ten: "1.5e3" gives
						// 1.5 and then 3, so 1500.
						number = sign * number / fractionDivisor;
						if ( is_exponent )
						{
							number = exponent * Math.Pow( 10, number );
						}
						values = GrowValues( values, numberLastIndex );
						values[numberLastIndex] = number;
						numberLastIndex ++;
						number = 0;
						sign = 1;
						fractionDivisor = 1;
						is_fraction = false;
					}
					is_number = false;
                    is_exponent = false;
					AddPathCommand( path, c, values, numberLastIndex );
					c = pathData[i];
					numberLastIndex = 0;
				}
				// Z flushes and emits the current command, closes the subpath and clears the
				// command. Numbers that follow without a new letter are then emitted with '\0' and
				// dropped.
				if ( pathData[i] == 'Z' || pathData[i] == 'z' )
				{
					if ( is_number )
					{
						number = sign * number / fractionDivisor;
						if ( is_exponent )
						{
							number = exponent * Math.Pow( 10, number );
						}
						values = GrowValues( values, numberLastIndex );
						values[numberLastIndex] = number;
						numberLastIndex ++;
						number = 0;
						sign = 1;
						fractionDivisor = 1;
						is_fraction = false;
					}
					is_number = false;
                    is_exponent = false;
					AddPathCommand( path, c, values, numberLastIndex );
					numberLastIndex = 0;
					c = '\0';
					path.CloseSubpath();
				}
				// Whitespace and commas end a number but emit nothing; they only separate values.
				if ( pathData[i] == ' ' || pathData[i] == ',' || pathData[i] == '\t' || pathData[i] == '\n' || pathData[i] == '\r')
				{
					if ( is_number )
					{
						number = sign * number / fractionDivisor;
						if ( is_exponent )
						{
							number = exponent * Math.Pow( 10, number );
						}
						values = GrowValues( values, numberLastIndex );
						values[numberLastIndex] = number;
						numberLastIndex ++;
						number = 0;
						sign = 1;
						fractionDivisor = 1;
						is_fraction = false;
					}
					is_number = false;
                    is_exponent = false;
				}
				// Digits accumulate into number. After a decimal point each digit also multiplies
				// fractionDivisor by 10, so "0.25" ends with number 25 and divisor 100.
				if ( pathData[i] >= '0' && pathData[i] <= '9' )
				{
					is_number = true;
					number = number * 10 + ( pathData[i] - '0' );
					if ( is_fraction )
					{
						fractionDivisor *= 10;
					}
				}
				// A minus sign ends the number in progress, so "10-5" yields 10 and -5 without a
				// separator. Right after an e nothing is stored here, and the sign applies to the
				// exponent digits: "1e-3" gives 0.001.
				if ( pathData[i] == '-' )
				{
					if ( is_number && !is_exponent ) 
                    {
						values = GrowValues( values, numberLastIndex );
						values[numberLastIndex] = sign * number / fractionDivisor;
						numberLastIndex ++;
						number = 0;
						sign = 1;
						fractionDivisor = 1;
						is_fraction = false;
					}
					is_number = false;
					sign = -1;
				}
				if ( pathData[i] == 'e' )
				{
					// e moves the value read so far, with its sign and fraction, into exponent as
					// the mantissa, and resets the accumulator for the exponent digits.
					if ( is_number )
					{
						exponent = sign * number / fractionDivisor;
						number = 0;
						sign = 1;
						fractionDivisor = 1;
						is_fraction = false;
					}
					is_number = false;
                    is_exponent = true;
				}
				if ( pathData[i] == '.' )
				{
					// A second decimal point inside one number starts a new number, so "0.5.5"
					// yields 0.5 and 0.5.
					if ( is_number && !is_exponent && is_fraction )
					{
						values = GrowValues( values, numberLastIndex );
						values[numberLastIndex] = sign * number / fractionDivisor;
						numberLastIndex ++;
						number = 0;
						sign = 1;
						fractionDivisor = 1;
					}
					is_fraction = true;
					is_number = false;
				}
			}
			// The last number and command are flushed after the loop because no later letter
			// triggers them. A trailing command with no numbers is not emitted.
			if ( is_number )
			{
				number = sign * number / fractionDivisor;
				if ( is_exponent )
				{
					number = exponent * Math.Pow( 10, number );
				}
				values = GrowValues( values, numberLastIndex );
				values[numberLastIndex] = number;
				numberLastIndex ++;
				number = 0;
				sign = 1;
				fractionDivisor = 1;
				is_fraction = false;
			}
			if ( numberLastIndex > 0 )
			{
				AddPathCommand( path, c, values, numberLastIndex );
			}
		}

		private static double[] GrowValues( double[] values, int count )
		{
			// Doubles the array when the next index would fall outside it, e.g. from 65536 to
			// 131072. The caller must store the returned array back.
			if ( count >= values.Length )
			{
				Array.Resize( ref values, values.Length * 2 );
			}
			return values;
		}

		private void AddPathCommand( PdfPath path, char command, double[] values, int count )
		{
			// Consumes the numbers in groups sized for the command, and numbers that do not fill a
			// group are ignored, so "L 10 20 30" adds one line to (10, 20). An unknown letter,
			// including '\0', adds nothing.
			switch ( command )
			{
				case 'M':
                {
					// The first pair starts a subpath; this loop runs once whenever there are at
					// least two values. Later pairs are implicit line-tos, so "M 0 0 10 0 10 10"
					// starts at (0, 0) and adds two lines.
					for ( int il = 0; il<count-1; il += count )
					{
						path.StartSubpath( values[il], values[il + 1] );
					}
					for ( int i2 = 2; i2<count-1; i2 += 2 )
					{
						path.AddLineTo( values[i2], values[i2 + 1] );
					}
					break;
				}
				case 'm':
				{
					// As for M, but relative: the start is offset from the current point, and each
					// later pair from the point before it.
					for ( int l = 0; l<count-1; l += count )
					{
						path.StartSubpathRelative( values[l], values[l + 1] );
					}
					for ( int i = 2; i<count-1; i += 2 )
					{
						path.AddLineToRelative( values[i], values[i + 1] );
					}
					break;
				}
				case 'L':
				{
					for ( int m = 0; m<count-1; m+= 2 )
					{
						path.AddLineTo(  values[m], values[m + 1] );
					}
					break;
				}
				case 'l':
				{
					for ( int m = 0; m<count-1; m+=2 )
					{
						path.AddLineToRelative(  values[m], values[m + 1] );
					}
					break;
				}
				case 'H':
				{
					// H keeps the current Y for every value, so "H 10 20" draws two horizontal
					// segments ending at x 20.
					for ( int o = 0; o<count; o++ )
					{
						path.AddLineTo(  values[o], path.CurrentPoint.Y );
					}
					break;
				}
				case 'h':
				{
					for ( int o = 0; o<count; o++ )
					{
						path.AddLineToRelative(  values[o], 0 );
					}
					break;
				}
				case 'V':
				{
					for ( int o = 0; o<count; o++ )
					{
						// V keeps the current X and changes only Y.
						path.AddLineTo( path.CurrentPoint.X, values[o] );
					}
					break;
				}
				case 'v':
				{
					for ( int o = 0; o<count; o++ )
					{
						path.AddLineToRelative(  0, values[o] );
					}
					break;
				}
				case 'C':
				{
					// Each curve takes six numbers: two control points and an end point. So 12
					// values give two curves and 11 give one.
					for ( int o = 0; o<count-5; o+= 6 )
					{
						path.AddBezierTo(  values[o], values[o + 1], values[o + 2], values[o + 3], values[o + 4], values[o + 5] );
					}
					break;
				}
				case 'c':
				{
					for ( int o = 0; o<count-5; o += 6 )
					{
						path.AddBezierToRelative(  values[o], values[o + 1], values[o + 2], values[o + 3], values[o + 4], values[o + 5] );
					}
					break;
				}
				case 'S':
				{
					// S takes four numbers per curve, the second control point and the end point;
					// the first control point is left to the path's smooth-curve call.
					for ( int o = 0; o<count-3; o += 4 )
					{
						path.AddSmoothBezierTo(  values[o], values[o + 1], values[o + 2], values[o + 3]);
					}
					break;
				}
				case 's':
				{
					for ( int o = 0; o<count-3; o += 4 )
					{
						path.AddSmoothBezierToRelative(  values[o], values[o + 1], values[o + 2], values[o + 3] );
					}
					break;
				}
				case 'Q':
				{
					// Q takes a control point and an end point, four numbers per curve.
					for ( int o = 0; o<count-3; o+= 4 )
					{
						path.AddQuadraticTo(  values[o], values[o + 1], values[o + 2], values[o + 3] );
					}
					break;
				}
				case 'q':
				{
					for ( int o = 0; o<count-3; o+= 4 )
					{
						path.AddQuadraticToRelative(  values[o], values[o + 1], values[o + 2], values[o + 3] );
					}
					break;
				}
				case 'T':
				{
					// T takes only an end point, two numbers per curve.
					for ( int o = 0; o<count-1; o+= 2 )
					{
						path.AddSmoothQuadraticTo(  values[o], values[o + 1] );
					}
					break;
				}
				case 't':
				{
					for ( int o = 0; o<count-1; o+= 2 )
					{
						path.AddSmoothQuadraticToRelative(  values[ o], values[o + 1] );
					}
					break;
				}
				case 'A':
				case 'a':
				{
					double[] points_array = null;
					double[] bezier_points_array = null;
					PdfPoint endPoint = null;
					// Each arc uses seven numbers: rx, ry, rotation, large-arc flag, sweep flag,
					// end x and end y. arcCount truncates, so 15 values give two arcs and the last
					// value is ignored.
					int arcCount = count / 7;
                    for (int arc = 0; arc<arcCount; arc++)
                    {
                        double rx = values[7 * arc];
                        double ry = values[7 * arc + 1];
                        double rotation = values[7 * arc + 2];
                        // A flag is true for any nonzero value.
                        bool large_arc_flag = values[7 * arc + 3]!=0;
                        bool sweep_flag = values[7 * arc + 4]!=0;
                        double x = values[7 * arc + 5];
                        double y = values[7 * arc + 6];
                        // A zero radius gives a straight line to the end values as given.
                        if ( rx==0 || ry==0 ) 
                        {
                            path.AddLineTo( x, y );
                        }
                        else
                        {
                            endPoint = new PdfPoint( x, y );
                            if ( command=='a' )// for 'a' we will add current point to convert this relative value to absoulte
                            {
                                endPoint.X = path.CurrentPoint.X + endPoint.X;
                                endPoint.Y = path.CurrentPoint.Y + endPoint.Y;
                            }
                            // GetArcCenterForm receives the current point and the absolute end
                            // point. Elements 0 to 5 of its result feed the Bezier construction
                            // below, and elements 2 and 3 are also the point the curve points are
                            // rotated about.
                            points_array = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetArcCenterForm(path.CurrentPoint, endPoint, rx, ry, rotation, large_arc_flag, sweep_flag );
                            x = points_array[2]-points_array[0];
                            y = points_array[3]-points_array[1];
                            double cx = points_array[0]*2;
                            double cy = points_array[1]*2;
                            double cx_=-points_array[4];
                            double cy_=-points_array[5];
                            bezier_points_array = Mivoza.Pdf.NetStandard.GraphicsHelper.GetArcBezierPoints( x, y, cx, cy, cx_, cy_ );
                            // The rotation is applied about that point by three steps in order:
                            // translate it to the origin, rotate, translate back. Each step
                            // rewrites bezier_points_array in place.
                            PdfMatrix txm = new PdfMatrix();
                            txm.Translate(-points_array[2], -points_array[3]);
                            txm.TransformPoints( bezier_points_array );
                            PdfMatrix rotateMatrix = new PdfMatrix();
                            rotateMatrix.Rotate( rotation );
                            rotateMatrix.TransformPoints( bezier_points_array );
                            PdfMatrix matrix_translate_back = new PdfMatrix();
                            matrix_translate_back.Translate( points_array[2], points_array[3] );
                            matrix_translate_back.TransformPoints( bezier_points_array );
                            // The result is read in blocks of eight numbers: a start point reached
                            // with a straight line, then two control points and an end point for
                            // one Bezier segment.
                            for ( int i=0; i<bezier_points_array.Length; i+=8 )
                            {
                                path.AddLineTo( bezier_points_array[i], bezier_points_array[i+1] );
                                path.AddBezierTo( bezier_points_array[i+2], bezier_points_array[i+3], bezier_points_array[i+4], bezier_points_array[i+5], bezier_points_array[i+6], bezier_points_array[i+7] );
                            }
                        }
                    }
					break;
				}
			}
		}

		private void EndPath( PdfGraphics graphics, XmlNode node )
		{
			RestoreStateForElement( graphics, node );
		}

		private void BeginImage( PdfGraphics graphics, XmlNode node )
		{
			SaveStateForElement( graphics, node );
		}

		private void DrawImageElement( PdfGraphics graphics, XmlNode node )
		{
            // A missing width or height defaults to 1. The box runs from (0, 0) to that width and
            // height and is also the clip region.
            double boxWidth = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( node, names.GetName("width"), 1 );
            double boxHeight = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( node, names.GetName("height"), 1 );
			double drawWidth = boxWidth;
			double drawHeight = boxHeight;
			// This save pairs with the restore at the end. It keeps the clip and any alignment
			// translation from reaching the end step or later siblings, apart from any state
			// SaveStateForElement pushed.
			graphics.SaveGraphicsState();
			PdfPath pdfPath = new PdfPath();
			pdfPath.AddRectangle( 0, 0, boxWidth, boxHeight );
			graphics.SetClip( pdfPath );
            PdfImage pdfImage = Mivoza.Pdf.NetStandard.SvgAttributeHelper.LoadImage(node, names.GetName("xlink:href"), imageFolder);
			// If the image does not load, the clip is set and removed with nothing drawn.
			if ( pdfImage != null )
			{
				double width = pdfImage.Width;
				double height = pdfImage.Height;
				string text = null;
				bool preserveAspectRatioExists = node.Attributes.TryGetValue(names.GetName("preserveAspectRatio"), out text);
				// Without a preserveAspectRatio attribute the image is stretched to fill the box
				// exactly, because drawWidth and drawHeight keep the box size.
				if ( text != null )
				{
					// Tokens are read as for a nested svg: a leading keyword with three or more
					// tokens, defer or meetOrSlice with two, and align alone with one.
					string[] array = text.Split(new char[] { ' ' });
					string align = "none";
					string meetOrSlice = "meet";
					if ( array.Length >= 3 )
					{
						 align = array[1].Trim();
						 meetOrSlice = array[2].Trim();
					}
					else if ( array.Length == 2 )
					{
						 if ( array[0].Trim() == "defer" )
						 {
							align = array[1].Trim();
						 }
						 else
						 {
							align = array[0].Trim();
							meetOrSlice = array[1].Trim();
						 }
					}
					else if ( array.Length == 1 )
					{
						 align = array[0].Trim();
					}
					if ( align != "none" && align != "" )
					{
						double imageRatio = width / height;
						double boxRatio = boxWidth / boxHeight;
						if ( meetOrSlice == "meet" )
						{
							 // For meet, a box relatively wider than the image is filled by height
							 // and the image is aligned along X. Box 200x100 with a 50x50 image:
							 // boxRatio 2 > imageRatio 1, so it is drawn 100x100, and xMid shifts
							 // it by 50.
							 if ( boxRatio > imageRatio )
							 {
								  drawHeight = boxHeight;
								  drawWidth = drawHeight * imageRatio;
								  if ( align == "xMinYMin" || align == "xMinYMid" || align == "xMinYMax" )
								  {
								  } 
                                  else if ( align == "xMidYMin" || align == "xMidYMid" || align == "xMidYMax" ) 
                                  {
                                      graphics.TranslateTransform( ( boxWidth - drawWidth ) / 2, 0 );
                                  }
                                  else if ( align == "xMaxYMin" || align == "xMaxYMid" || align == "xMaxYMax" )
                                  {
                                      graphics.TranslateTransform( boxWidth - drawWidth, 0 );
                                  }
							 }
							 else
							 {
								  // Otherwise the image fills the width and is aligned along Y.
								  // Box 100x200 with the same image gives 100x100, shifted down 50
								  // for YMid.
								  drawWidth = boxWidth;
								  drawHeight = drawWidth / imageRatio;
								  if ( align == "xMinYMin" || align == "xMidYMin" || align == "xMaxYMin" ) 
                                  {} 
                                  else if ( align == "xMinYMid" || align == "xMidYMid" || align == "xMaxYMid" )
								  {
								      graphics.TranslateTransform( 0, ( boxHeight - drawHeight ) / 2 );
								  } 
                                  else if ( align == "xMinYMax" || align == "xMidYMax" || align == "xMaxYMax" )
								  {
								      graphics.TranslateTransform( 0, boxHeight - drawHeight );
								  }
							 }
						}
						else if ( boxRatio < imageRatio )
						{
							 // Any meetOrSlice other than meet is treated as slice, which covers
							 // the box and leaves the clip to cut the overflow. Box 100x100 with a
							 // 200x100 image fills the height, is drawn 200 wide, and xMid shifts
							 // it by -50.
							 drawHeight = boxHeight;
							 drawWidth = drawHeight * imageRatio;
							 if ( align == "xMinYMin" || align == "xMinYMid" || align == "xMinYMax" ) 
                             {}
                             else if ( align == "xMidYMin" || align == "xMidYMid" || align == "xMidYMax" )
							 {
							     graphics.TranslateTransform( ( boxWidth - drawWidth ) / 2, 0 );
							 } 
                             else if ( align == "xMaxYMin" || align == "xMaxYMid" || align == "xMaxYMax" )
							 {
							     graphics.TranslateTransform( boxWidth - drawWidth, 0 );
							 }
						}
						else
						{
							 // When the box is as wide as the image, relatively, or wider, slice
							 // fills the width and overflows vertically, aligning along Y.
							 drawWidth = boxWidth;
							 drawHeight = drawWidth / imageRatio;
							 if ( align == "xMinYMin" || align == "xMidYMin" || align == "xMaxYMin" ) 
                             {}
							 else if ( align == "xMinYMid" || align == "xMidYMid" || align == "xMaxYMid" )
							 {
							      graphics.TranslateTransform( 0, ( boxHeight - drawHeight ) / 2 );
							 } 
                             else if ( align == "xMinYMax" || align == "xMidYMax" || align == "xMaxYMax" )
							 {
							      graphics.TranslateTransform( 0, boxHeight - drawHeight );
							 }
						}
					}
				}
				// The image is drawn at the origin after any alignment translation, at the
				// computed size.
				PdfSize pdfSize = graphics.DrawImage( pdfImage, 0, 0, drawWidth, drawHeight );
			}
			graphics.RestoreGraphicsState();
		}

		private void EndImage( PdfGraphics graphics, XmlNode node )
		{
			RestoreStateForElement( graphics, node );
		}

		private void BeginText( PdfGraphics graphics, XmlNode node )
		{
			SaveStateForElement( graphics, node );
		}

		private void DrawTextElement( PdfGraphics graphics, XmlNode node, PdfSize referenceSize )
		{
			// The starting position accepts percentages of the reference size, as for rect.
			bool x_percents = false;
            double x = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( node, names.GetName("x"), 0, out x_percents );
			if ( x_percents )
			{
				x = x * referenceSize.Width / 100;
			}
			bool y_percents = false;
            double y = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( node, names.GetName("y"), 0, out y_percents );
			if ( y_percents )
			{
				y = y*referenceSize.Height / 100;
			}
			PdfSize pdfSize = new PdfSize( 0, 0 );
			// Each child is one run, drawn in order. The position then advances by the size the
			// run returns: its dx plus measured width across, and its dy down. So each run
			// continues where the previous one ended.
			for ( int i = 0; i<node.ChildNodes.Count; i++ )
			{
				pdfSize = DrawTextRun( graphics, node.ChildNodes[i], x, y );
				x += pdfSize.Width;
				y += pdfSize.Height;
			}
		}

		private void EndText( PdfGraphics graphics, XmlNode node )
		{
			RestoreStateForElement( graphics, node );
		}

		private PdfSize DrawTextRun( PdfGraphics graphics, XmlNode node, double x, double y )
		{
            // A run's own transform is applied inside a saved state.
            PdfMatrix pdfMatrix = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetTransform(node, names.GetName("transform"));
			if ( pdfMatrix != null )
			{
				graphics.SaveGraphicsState();
				graphics.MultiplyTransform( pdfMatrix.M11, pdfMatrix.M12, pdfMatrix.M21, pdfMatrix.M22, pdfMatrix.TX, pdfMatrix.TY );
			}
			PdfSize pdfSize = new PdfSize( 0, 0 );
            // A run's own x or y replaces the position it was given, read without percentage
            // resolution. dx and dy then shift it, so position 10 with dx 5 draws at 15.
            x = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( node, names.GetName("x"), x );
            y = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( node, names.GetName("y"), y );
            double dx = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( node, names.GetName("dx"), 0 );
            double dy = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( node, names.GetName("dy"), 0 );
			x += dx;
			y += dy;
			string font_size_string = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetInheritedValue(node, names.GetName("font-size"));
			double font_size = 0;
			// font-size is inherited. A missing size leaves 0, in which case nothing is drawn and
			// a zero size is returned, so the next run starts at the same spot.
			if ( font_size_string.Length > 0 )
			{
				font_size = Mivoza.Pdf.NetStandard.SvgAttributeHelper.ParseLength( font_size_string, font_size );
			}
			if ( font_size > 0 )
			{
				PdfStringHorizontalAlign pdfStringHorizontalAlign = PdfStringHorizontalAlign.Left;
                string text_anchor_string = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetInheritedValue(node, names.GetName("text-anchor"));
				// text-anchor maps start, middle and end to left, center and right; any other
				// value keeps left.
				if ( text_anchor_string == "start" ) 
				{
					 pdfStringHorizontalAlign = PdfStringHorizontalAlign.Left;
				}
				else if ( text_anchor_string == "middle" )
				{
					pdfStringHorizontalAlign = PdfStringHorizontalAlign.Center;
				} 
                else if ( text_anchor_string == "end" )
				{
					pdfStringHorizontalAlign = PdfStringHorizontalAlign.Right;
				}
				PdfStringVerticalAlign pdfStringVerticalAlign = PdfStringVerticalAlign.Bottom;
                // dominant-baseline wins, and alignment-baseline is read only when it is empty.
                // baseline and unknown values align to the bottom, middle and central to the
                // middle, and hanging to the top.
                string text = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetInheritedValue(node, names.GetName("dominant-baseline"));
				if ( text == "" )
				{
                    text = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetInheritedValue(node, names.GetName("alignment-baseline"));
				}
				if ( text == "baseline" )
				{
					pdfStringVerticalAlign = PdfStringVerticalAlign.Bottom;
				} 
                else if ( text == "middle" || text == "central" )
				{
					pdfStringVerticalAlign = PdfStringVerticalAlign.Middle;
				}
				else if ( text == "hanging" )
				{
					pdfStringVerticalAlign = PdfStringVerticalAlign.Top;
				}
				// The font is one of four shared font objects, chosen by style and weight. Bold
				// means bold, bolder, or a weight written exactly as 600, 700, 800 or 900.
				PdfFont pdfFont = regularFont;
                string fontStyle = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetInheritedValue(node, names.GetName("font-style"));
				bool isItalic = fontStyle == "italic" || fontStyle == "oblique";
                string fontWeight = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetInheritedValue(node, names.GetName("font-weight"));
				bool isBold = fontWeight == "bold" || fontWeight == "bolder" || fontWeight == "600" || fontWeight == "700" || fontWeight == "800" || fontWeight == "900";
				if ( isBold && isItalic )
				{
					pdfFont = boldItalicFont;
				} 
                else if ( isBold )
				{
					pdfFont = boldFont;
				} 
                else if ( isItalic )
				{
					pdfFont = italicFont;
				}
				// The shared font's size is changed for this run and put back at the end.
				// Underline and strikethrough are cleared afterwards, so no setting carries into
				// later runs that use the same font object.
				double size = pdfFont.Size;
				pdfFont.Size = font_size;
                string value = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetInheritedValue(node, names.GetName("text-decoration"));
				if ( value == "underline" )
				{
					pdfFont.Underline = true;
				}
				else if ( value == "line-through" )
				{
					pdfFont.Strikethrough = true;
				}
				PdfPen pen = null;
				PdfBrush brush = null;
                // The paint box starts at the drawing position, with the run's width at this size
                // and the font size as height.
                Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetPenAndBrush(node, names.GetName("stroke"), names.GetName("fill"), new PdfVisualRectangle(x, y, pdfFont.GetTextWidth( node.Content ), font_size ), out pen, out brush);
				PdfStringLayoutOptions pdfStringLayoutOptions = new PdfStringLayoutOptions();
				pdfStringLayoutOptions.X = x;
				pdfStringLayoutOptions.Y = y;
				pdfStringLayoutOptions.HorizontalAlign = pdfStringHorizontalAlign;
				pdfStringLayoutOptions.VerticalAlign = pdfStringVerticalAlign;
				PdfStringAppearanceOptions pdfStringAppearanceOptions = new PdfStringAppearanceOptions();
				pdfStringAppearanceOptions.Font = pdfFont; 
				pdfStringAppearanceOptions.Brush = brush;
				pdfStringAppearanceOptions.Pen = pen;
				// A space is appended both when drawing and when measuring, so the returned width
				// includes it and runs are separated by one space. "Hello" advances by the width
				// of "Hello ".
				graphics.DrawString( node.Content + " ", pdfStringAppearanceOptions, pdfStringLayoutOptions );
				double textWidth = pdfFont.GetTextWidth( node.Content + " " );
                pdfSize.Width = dx + textWidth;
				pdfSize.Height = dy;
				pdfFont.Size = size;
				pdfFont.Underline = false;
				pdfFont.Strikethrough = false;
			}
			if ( node.Attributes.ContainsKey(names.GetName("transform") ) )
			{
				graphics.RestoreGraphicsState();
			}
			return pdfSize;
		}

		private void SaveStateForElement( PdfGraphics graphics, XmlNode node )
		{
			// Pushes state only when the element has a transform or clip-path, and records the
			// node so RestoreStateForElement pops exactly what was pushed. The transform is
			// applied before the clip, so clip shapes are in the element's transformed
			// coordinates.
			PdfMatrix pdfMatrix = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetTransform( node, names.GetName("transform") );
			XmlNode xmlNode = Mivoza.Pdf.NetStandard.SvgAttributeHelper.FindClipPath( node, names.GetName("clip-path") );
			if ( pdfMatrix != null || xmlNode != null )
			{
				graphics.SaveGraphicsState();
                // The key is the node itself and RestoreStateForElement removes it, so a node
                // reached twice through use elements saves and restores once per visit.
                savedStateNodes[node]=true;
			}
			if ( pdfMatrix != null )
			{
				graphics.MultiplyTransform( pdfMatrix.M11, pdfMatrix.M12, pdfMatrix.M21, pdfMatrix.M22, pdfMatrix.TX, pdfMatrix.TY );
			}
			if ( xmlNode != null )
			{
				ApplyClipPath( graphics, node, xmlNode );
			}
		}

		private void RestoreStateForElement( PdfGraphics graphics, XmlNode node )
		{
			// Elements that pushed nothing are skipped, which keeps the graphics state stack
			// balanced.
			if ( this.savedStateNodes.ContainsKey(node) )
			{
				graphics.RestoreGraphicsState();
				savedStateNodes.Remove( node );
			}
		}

		private void ApplyClipPath( PdfGraphics graphics, XmlNode node, XmlNode clipPath )
		{
			// Merges the path and rect children of the clipPath element into one PdfPath and sets
			// it as the clip; other children are ignored. Path children go through the same
			// tokenizer as path elements.
			XmlNode xmlNode = null;
			PdfPath pdfPath = new PdfPath();
			for (int i = 0; i < clipPath.ChildNodes.Count; i++)
			{
				xmlNode = clipPath.ChildNodes[i];
				if ( xmlNode.Name.Value == "path" )
				{
					string path_data_string = null;
					bool path_value_exists = xmlNode.Attributes.TryGetValue(names.GetName("d"), out path_data_string);
					if ( path_data_string != null )
					{
						AddPathData( pdfPath, path_data_string );
					}
				} 
                else if ( xmlNode.Name.Value == "rect" )
				{
                    // Rect values here are plain lengths. The radii follow the same rules as
                    // DrawRectElement: a missing one copies the other, and each is clamped to half
                    // its side.
                    double x = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( xmlNode, names.GetName("x"), 0 );
                    double y = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( xmlNode, names.GetName("y"), 0 );
                    double width = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( xmlNode, names.GetName("width"), 0 );
                    double height = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( xmlNode, names.GetName("height"), 0 );
                    double rx = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( xmlNode, names.GetName("rx"), 0 );
                    double ry = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetLength( xmlNode, names.GetName("ry"), 0 );
					// A rect with zero width or height adds nothing to the clip.
					if ( width > 0 && height > 0 )
					{
						if ( (rx > 0)|(ry > 0) )
						{
							if ( rx <= 0 )
							{
								rx = ry;
							}
							if ( ry <= 0 )
							{
								ry = rx;
							}
							if ( rx > width / 2 )
							{
								rx = width/2;
							}
							if ( ry > height / 2 )
							{
								ry = height/2;
							}
							pdfPath.AddRoundRectangle( x, y, width, height, rx * 2, ry * 2 );
						}
						else
						{
							pdfPath.AddRectangle( x, y, width, height );
						}
					}
				}
			}
			// A clip-rule on the clipPath element takes precedence; otherwise the value inherited
			// by the clipped element is used. Only "evenodd" selects even-odd filling; anything
			// else, including no value, is non-zero winding.
			string clipRule = null;
			bool clipRuleExists = clipPath.Attributes.TryGetValue(names.GetName("clip-rule"), out clipRule);
			if ( clipRule == null )
			{
                clipRule = Mivoza.Pdf.NetStandard.SvgAttributeHelper.GetInheritedValue(node, names.GetName("clip-rule"));
			}
			graphics.SetClip( pdfPath, (clipRule == "evenodd") ? PdfFillMode.EvenOdd : PdfFillMode.NonZeroWinding );
		}
	}
}
