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
		internal bool CleanConnection
		{
			get
			{
				return categoryEnabled;
			}
		}

        /// <summary>
        /// Рендерит SVG.
        /// </summary>
		public void RenderSvgDrawing()
		{
			// The flag is set before rendering starts, so the drawing's content is produced at
			// most once per instance even if this is called again.
			if ( !categoryEnabled )
			{
				categoryEnabled = true;
				RemoveContext( parentPath.Root );
			}
		}

		/// <summary>
		/// Sizes the form from the root width/height and viewBox, then renders every child of the
		/// root into it. A root whose resolved width or height is not positive draws nothing.
		/// </summary>
		private void RemoveContext( XmlNode rootCancel )
		{
			double x = 0;
			double y = 0;
			double width = 0;
			double height = 0;
			bool is_width_percents = false;
			bool is_height_percents = false;
			// A missing or zero width falls back to the viewBox extent below; a percentage width
			// is taken as a fraction of that extent.
			double concurrency = SvgAttributeHelper.BatchBuildFile( rootCancel, currentLine.GetName("width"), 0, out is_width_percents );
			double bitmapChild = SvgAttributeHelper.BatchBuildFile( rootCancel, currentLine.GetName("height"), 0, out is_height_percents );
			string viewbox_string = "";
			bool viewbox_exists = rootCancel.Attributes.TryGetValue( currentLine.GetName("viewBox"), out viewbox_string );
			if ( viewbox_string != null )
			{
				// The viewBox may separate its four numbers with spaces, commas or both; empty
				// entries are dropped, so "0, 0, 100, 50" yields four values.
				string[] viewbox_values = viewbox_string.Split( new char[] {' ', ','}, StringSplitOptions.RemoveEmptyEntries );
				// Fewer than four numbers leave x, y, width and height at zero, so the size then
				// depends only on the root width and height attributes.
				if ( viewbox_values.Length >= 4 )
				{
					bool x_converted = double.TryParse( viewbox_values[0], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out x );
					bool width_converted = double.TryParse( viewbox_values[2], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out width );
					bool y_converted = double.TryParse( viewbox_values[1], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out y );
					bool height_converted = double.TryParse( viewbox_values[3], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out height );
				}
			}
			if ( concurrency <= 0 )
			{
				// The extent is the viewBox width itself, so a viewBox of "10 0 110 50" gives an
				// implied width of 110.
				concurrency = width;
			}
			else
			{
				if ( is_width_percents )
				{
					// Example: width="50%" with viewBox "0 0 200 100" gives 50 * 200 / 100 = 100.
					concurrency =  concurrency * width / 100;
				}
			}
			if ( bitmapChild <= 0 )
			{
				bitmapChild = height;
			}
			else
			{
				if ( is_height_percents )
				{
					bitmapChild =  bitmapChild * height / 100;
				}
			}
			if ( concurrency > 0 && bitmapChild > 0 )
			{
				// The bounding box always starts at the origin; any viewBox offset is not carried
				// into it.
				PdfCosArray bbox = new PdfCosArray(new double[]{ 0, 0, concurrency, bitmapChild } );
				base.contentStreamContainer[ PdfNames.BBox ] = bbox;
				this.Graphics.ContentStream.InternalStream = new PdfBlockStream();
				Mivoza.Pdf.NetStandard.GraphicsHelper.SetVisualCoordinateSpace( this.Graphics.ContentStream.InternalStream, 0, 0, concurrency, bitmapChild,0 );
				PdfGraphics graphics = this.Graphics;
				PdfSize original_size = new PdfSize( concurrency, bitmapChild );
				// When a usable viewBox exists, content is drawn into a nested form sized to the
				// viewBox extent and scaled uniformly to fit. Example: a 200x100 size with a
				// 100x100 viewBox gives a scale of min(2, 1) = 1.
				if ( width > 0 && height > 0 )
				{
					double scale = Math.Min( concurrency / width, bitmapChild / height );
					this.Graphics.ScaleTransform( scale, scale );
					// The nested form's bounds act as the clip for content outside the viewBox
					// extent.
					PdfFormXObject clipfo = new PdfFormXObject( width, height );
					this.Graphics.DrawFormXObject( clipfo, 0, 0, clipfo.Width, clipfo.Height );
					graphics = clipfo.Graphics;
					graphics.TranslateTransform( -x, -y );
					// Children then resolve percentages against the viewBox extent rather than the
					// outer size.
					original_size = new PdfSize( clipfo.Width, clipfo.Height );
				}
				for ( int lineWeight=0; lineWeight<rootCancel.ChildNodes.Count; lineWeight++ )
				{
					DisposeAssembly( graphics, rootCancel.ChildNodes[lineWeight], original_size );
				}
			}
		}

		/// <summary>
		/// Renders one element in three phases: a setup step before its own drawing, the drawing
		/// itself (which may return a new percentage reference size), then its children, then a
		/// teardown step. The setup and teardown must stay paired, because they save and restore
		/// graphics state.
		/// </summary>
		private void DisposeAssembly( PdfGraphics rootCancel, XmlNode userDataSet, PdfSize outputCount )
		{

			if ( userDataSet.Type == XmlNodeType.Text )
			{
				return;
			}
			// Definitions and clip paths are never drawn directly; clip paths are read only when
			// an element references them.
			if ( userDataSet.Name.Value == "defs" || userDataSet.Name.Value == "clipPath" )
			{
				return;
			}
			if ( userDataSet.Name.Value == "use" )
			{
                // A use element is replaced by the node it references. If the lookup returns null,
                // the element is skipped entirely.
                userDataSet = Mivoza.Pdf.NetStandard.SvgAttributeHelper.ShowPlugin( userDataSet, currentLine.GetName("xlink:href"));
			}
			if ( userDataSet != null )
			{
				DisconnectDrive( rootCancel, userDataSet );
				// The size returned here is the one the children see, so an inner svg gives its
				// descendants its own width and height as their percentage base.
				outputCount =  IncreaseConnection( rootCancel, userDataSet, outputCount );
				for ( int docLocation=0; docLocation<userDataSet.ChildNodes.Count; docLocation++ )
				{
					DisposeAssembly( rootCancel, userDataSet.ChildNodes[docLocation], outputCount );
				}
				SelectServer( rootCancel, userDataSet );
			}
		}

		/// <summary>
		/// Setup step before drawing. Most shapes save state only when they carry a transform or
		/// clip path; g and svg always save state.
		/// </summary>
		private void DisconnectDrive( PdfGraphics rootCancel, XmlNode userDataSet )
		{
			string name = userDataSet.Name.LocalName;
			switch ( name )
			{
				case "line":
					RegisterControl( rootCancel, userDataSet );
					break;
				case "ellipse":
					AttachDialog( rootCancel, userDataSet );
					break;
				case "polyline":
					PublishSymbol( rootCancel, userDataSet );
					break;
				case "polygon":
					PublishSymbol( rootCancel, userDataSet );
					break;
				case "path":
					PrintEditor( rootCancel, userDataSet );
					break;
				case "image":
					NavigateMenuItem( rootCancel, userDataSet );
					break;
				case "text":
					SortEmulator( rootCancel, userDataSet );
					break;
				case "circle":
					CleanMenuItem(rootCancel, userDataSet );
					break;
				case "rect":
					CopyConnection( rootCancel, userDataSet );
					break;
				case "g":
					UncheckBitmap( rootCancel, userDataSet );
					break;
				case "svg":
					ReplaceActivity( rootCancel, userDataSet );
					break;
			}
		}

		/// <summary>
		/// Drawing step. Only svg changes the size returned; every other element passes the
		/// incoming size through unchanged.
		/// </summary>
		private PdfSize IncreaseConnection( PdfGraphics rootCancel, XmlNode userDataSet, PdfSize outputCount )
		{
			string name = userDataSet.Name.LocalName;
			switch ( name )
			{
				case "line":
					ViewIcon( rootCancel, userDataSet );
					break;
				case "ellipse":
					OpenAssembly( rootCancel, userDataSet );
					break;
				case "polyline":
					QuoteDeployment( rootCancel, userDataSet, false );
					break;
				case "polygon":
					QuoteDeployment( rootCancel, userDataSet, true );
					break;
				case "path":
					UpdateOutline( rootCancel, userDataSet );
					break;
				case "image":
					UpdateReference( rootCancel, userDataSet );
					break;
				case "text":
					TogglePackage( rootCancel, userDataSet, outputCount );
					break;
				case "circle":
					SelectQueue( rootCancel, userDataSet );
					break;
				case "rect":
					OpenVector( rootCancel, userDataSet, outputCount );
					break;
				case "svg":
					outputCount = FormatEditor( rootCancel, userDataSet );
					break;
			}
			return outputCount;
		}

		/// <summary>
		/// Teardown step; each case must undo exactly what the matching setup case in the first
		/// dispatcher did.
		/// </summary>
		private void SelectServer( PdfGraphics rootCancel, XmlNode userDataSet )
		{
			string name = userDataSet.Name.LocalName;
			switch ( name )
			{
				case "line":
					UnregisterActivity( rootCancel, userDataSet );
					break;
				case "ellipse":
					OrderTemplate( rootCancel, userDataSet );
					break;
				case "polyline":
					RegisterForm( rootCancel, userDataSet );
					break;
				case "polygon":
					RegisterForm( rootCancel, userDataSet );
					break;
				case "path":
					CloseAssembly( rootCancel, userDataSet );
					break;
				case "image":
					HideOutline( rootCancel, userDataSet );
					break;
				case "text":
					BatchBuildAssistant( rootCancel, userDataSet );
					break;
				case "circle":
					TogglePlugin( rootCancel, userDataSet );
					break;
				case "rect":
					DisconnectAspect( rootCancel, userDataSet );
					break;
				case "g":
					FormatImage( rootCancel, userDataSet );
					break;
				case "svg":
					AddMemory( rootCancel, userDataSet );
					break;
			}
		}

		/// <summary>
		/// A group always saves state, which the g case in the teardown restores unconditionally.
		/// The transform is applied before the clip so that the clip is read in the group's own
		/// coordinates.
		/// </summary>
		private void UncheckBitmap( PdfGraphics rootCancel, XmlNode userDataSet )
		{
			rootCancel.SaveGraphicsState();
			PdfMatrix pdfMatrix = Mivoza.Pdf.NetStandard.SvgAttributeHelper.ReplaceSelection( userDataSet, currentLine.GetName("transform") );
			if ( pdfMatrix != null )
			{
				rootCancel.MultiplyTransform( pdfMatrix.M11, pdfMatrix.M12, pdfMatrix.M21, pdfMatrix.M22, pdfMatrix.TX, pdfMatrix.TY );
			}
			XmlNode clip_path = Mivoza.Pdf.NetStandard.SvgAttributeHelper.JoinToolbox( userDataSet, currentLine.GetName("clip-path") );
			if ( clip_path != null )
			{
				FreeAssistant( rootCancel, userDataSet, clip_path );
			}
		}

		private void FormatImage( PdfGraphics rootCancel, XmlNode userDataSet )
		{
			rootCancel.RestoreGraphicsState();
		}

		/// <summary>
		/// No transform is applied here for a nested svg; its placement and scaling are applied
		/// when the element is drawn.
		/// </summary>
		private void ReplaceActivity( PdfGraphics rootCancel, XmlNode userDataSet )
		{
			rootCancel.SaveGraphicsState();
            XmlNode clip_path = Mivoza.Pdf.NetStandard.SvgAttributeHelper.JoinToolbox( userDataSet, currentLine.GetName("clip-path") );
			if ( clip_path != null )
			{
				FreeAssistant( rootCancel, userDataSet, clip_path );
			}
		}

		/// <summary>
		/// Clips to the nested svg's width and height, then maps its viewBox into that box
		/// following preserveAspectRatio. It returns the width and height as the size its children
		/// use for percentages.
		/// </summary>
		private PdfSize FormatEditor( PdfGraphics rootCancel, XmlNode userDataSet )
		{
            double concurrency = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( userDataSet, currentLine.GetName("width"), 0 );
            double bitmapChild = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( userDataSet, currentLine.GetName("height"), 0 );
			PdfPath pdfPath = new PdfPath();
			pdfPath.AddRectangle( 0, 0, concurrency, bitmapChild );
			rootCancel.SetClip( pdfPath );
			string viewbox_string = "";
            bool viewbox_exists = userDataSet.Attributes.TryGetValue(currentLine.GetName("viewBox"), out viewbox_string);
			if ( viewbox_string != null )
			{
				// This split does not drop empty entries, and indexes 0 to 3 are read without a
				// length check, so the viewBox must contain exactly four numbers with single
				// separators.
				string[] strVectors = viewbox_string.Split( new char[]{' ', ','} );
				double click = 0;
                bool x_converted = double.TryParse( strVectors[0], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out click );
				double y = 0; 
                bool width_converted = double.TryParse( strVectors[1], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out y );
				double width = 0;
                bool y_converted = double.TryParse( strVectors[2], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out width );
				double height = 0;
				bool height_converted = double.TryParse( strVectors[3], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out height );
				if ( width - click > 0 && height - y > 0)
				{
					double aspectRatio = width - click;
					double x = height - y;
					bool defaultPreserveAspectRatio = true;
					string preserveAspectRatio = "";
					bool preserveAspectRatio_exists = userDataSet.Attributes.TryGetValue(currentLine.GetName("preserveAspectRatio"), out preserveAspectRatio);
					if ( preserveAspectRatio != null )
					{
						// The value has the form "[defer] align [meetOrSlice]". With two tokens, a
						// leading "defer" means the second token is the alignment; otherwise the
						// second token is meet or slice.
						string[] start = preserveAspectRatio.Split(new char[]{' '} );
						string aroundElse = "none";
						string otherwise = "meet";
						if ( start.Length >= 3 )
						{
							aroundElse = start[1].Trim();
							otherwise = start[2].Trim();
						}
						else if ( start.Length == 2 )
						{
							if ( start[0].Trim() == "defer" )
							{
								aroundElse = start[1].Trim();
							}
							else
							{
								aroundElse = start[0].Trim();
								otherwise = start[1].Trim();
							}
						}
						else if ( start.Length == 1 )
						{
							aroundElse = start[0].Trim();
						}
						if ( aroundElse != "none" && aroundElse != "" )
						{
							defaultPreserveAspectRatio = false;
							// Example: a 200x100 box with a 100x100 viewBox gives a box ratio of
							// 2, a viewBox ratio of 1, and scale factors of 2 and 1.
							double aroundThen = concurrency / bitmapChild;
							double avOf = aspectRatio / x;
							double foundBlock = concurrency / aspectRatio;
							double endBlock = bitmapChild / x;
							// When the viewBox is wider than the box, meet fits the width and
							// leaves spare height, so only the Y part of the alignment moves the
							// content.
							if ( avOf > aroundThen )
							{
								if ( otherwise == "meet" )
								{
									double endFunction = Math.Min( foundBlock, endBlock );
									if ( aroundElse == "xMinYMin" || aroundElse == "xMidYMin" || aroundElse == "xMaxYMin" ) 
                                    {} 
                                    else if ( aroundElse == "xMinYMid" || aroundElse == "xMidYMid" || aroundElse == "xMaxYMid" )
									{
										// The translation is applied before the scale, so the
										// offset is in box units. Example: a box height of 100, a
										// scale of 0.5 and a viewBox height of 100 give an offset
										// of (100 - 50) / 2 = 25.
										rootCancel.TranslateTransform( 0, ( bitmapChild - endFunction * x ) / 2 );
									}
									else if ( aroundElse == "xMinYMax" || aroundElse == "xMidYMax" || aroundElse == "xMaxYMax" )
									{
										rootCancel.TranslateTransform( 0, bitmapChild - endFunction * x );
									}
									rootCancel.ScaleTransform( endFunction, endFunction );
								}
								else
								{
									// Slice uses the larger factor, so the content overflows
									// horizontally; only the X part of the alignment shifts it.
									double beforeElse = Math.Max( foundBlock, endBlock );
									if ( aroundElse == "xMinYMin" || aroundElse == "xMinYMid" || aroundElse == "xMinYMax" ) 
                                    {} 
                                    else if ( aroundElse == "xMidYMin" || aroundElse == "xMidYMid" || aroundElse == "xMidYMax" )
									{
										rootCancel.TranslateTransform( ( concurrency - beforeElse * aspectRatio ) / 2, 0 );
									} 
                                    else if ( aroundElse == "xMaxYMin" || aroundElse == "xMaxYMid" || aroundElse == "xMaxYMax" )
									{
										rootCancel.TranslateTransform( concurrency - beforeElse * aspectRatio, 0 );
									}
									rootCancel.ScaleTransform( beforeElse, beforeElse);
								}
							}
							else
							{
								// When the viewBox is taller than or equal to the box, meet fits
								// the height and aligns along X, while slice fits the width and
								// aligns along Y.
								if ( otherwise == "meet" )
								{
									double Start = Math.Min( foundBlock, endBlock );
									if ( aroundElse == "xMidYMin" || aroundElse == "xMidYMid" || aroundElse == "xMidYMax" )
									{
										rootCancel.TranslateTransform( ( concurrency - Start * aspectRatio ) / 2, 0 );
									} 
                                    else if ( aroundElse == "xMaxYMin" || aroundElse == "xMaxYMid" || aroundElse == "xMaxYMax" )
									{
										rootCancel.TranslateTransform( concurrency - Start * aspectRatio, 0 );
									}
									rootCancel.ScaleTransform( Start, Start );
								}
								else
								{
									double oAround = Math.Max( foundBlock, endBlock );
									if ( aroundElse == "xMinYMin" || aroundElse == "xMidYMin" || aroundElse == "xMaxYMin" ) 
                                    {}
									else if ( aroundElse == "xMinYMid" || aroundElse == "xMidYMid" || aroundElse == "xMaxYMid" )
									{
										rootCancel.TranslateTransform( 0, ( bitmapChild - oAround * x ) / 2 );
									} 
                                    else if ( aroundElse == "xMinYMax" || aroundElse == "xMidYMax" || aroundElse == "xMaxYMax" )
									{
										rootCancel.TranslateTransform( 0, bitmapChild - oAround * x );
									}
									rootCancel.ScaleTransform( oAround, oAround );
								}
							}
						}
					}
					// With no attribute, or with "none", the viewBox is stretched independently on
					// each axis to fill the box.
					if ( defaultPreserveAspectRatio )
					{
						rootCancel.ScaleTransform( concurrency / ( width - click ), bitmapChild / ( height - y ) );
					}
				}
			}
			return new PdfSize( concurrency, bitmapChild );
		}

		private void AddMemory( PdfGraphics rootCancel, XmlNode userDataSet )
		{
			rootCancel.RestoreGraphicsState();
		}

		private void CopyConnection( PdfGraphics rootCancel, XmlNode userDataSet )
		{
			ConnectGroup( rootCancel, userDataSet );
		}

		/// <summary>
		/// Percentages for x and width are resolved against the reference width, and those for y
		/// and height against the reference height. Example: width="25%" with a reference width of
		/// 400 gives 100.
		/// </summary>
		private void OpenVector( PdfGraphics rootCancel, XmlNode userDataSet, PdfSize outputCount )
		{
			bool x_percents = false;
            double click = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( userDataSet, currentLine.GetName("x"), 0, out x_percents);
			if ( x_percents )
			{
				click = click * outputCount.Width / 100;
			}
			bool y_percents = false;
            double y = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( userDataSet, currentLine.GetName("y"), 0, out y_percents );
			if ( y_percents )
			{
				y = y * outputCount.Height / 100;
			}
			bool width_percents = false;
            double concurrency = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile ( userDataSet, currentLine.GetName("width"), 0, out width_percents );
			if ( width_percents )
			{
				concurrency = concurrency * outputCount.Width / 100;
			}
			bool height_percents = false;
            double bitmapChild = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( userDataSet, currentLine.GetName("height"), 0, out height_percents );
			if ( height_percents )
			{
				bitmapChild = bitmapChild * outputCount.Height / 100;
			}
            double startBlock = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( userDataSet, currentLine.GetName("rx"), 0 );
            double endBlock = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( userDataSet, currentLine.GetName("ry"), 0 );
			PdfPen activePath = null;
			PdfBrush nextPath = null;
            Mivoza.Pdf.NetStandard.SvgAttributeHelper.PrintCommand(userDataSet, currentLine.GetName("stroke"), currentLine.GetName("fill"), new PdfVisualRectangle( click, y, concurrency, bitmapChild ), out activePath, out nextPath );
			// A rectangle with a zero or negative width or height draws nothing, but the pen and
			// brush are still resolved first.
			if ( concurrency > 0 && bitmapChild > 0 )
			{
				if ( startBlock > 0 || endBlock > 0 )
				{
					// A missing radius copies the other one, and each radius is capped at half the
					// matching side. The drawing call takes diameters, hence the factor of two.
					if ( startBlock <= 0 )
					{
						startBlock = endBlock;
					}
					if ( endBlock <= 0 )
					{
						endBlock = startBlock;
					}
					if ( startBlock > concurrency / 2 )
					{
						startBlock = concurrency / 2;
					}
					if ( endBlock > bitmapChild / 2 )
					{
						endBlock = bitmapChild / 2;
					}
					rootCancel.DrawRoundRectangle( activePath, nextPath, click, y, concurrency, bitmapChild, startBlock * 2, endBlock * 2 );
				} 
				else
				{
					rootCancel.DrawRectangle( activePath, nextPath, click, y, concurrency, bitmapChild );
				}
			}
		}

		private void DisconnectAspect( PdfGraphics rootCancel, XmlNode userDataSet )
		{
			ConnectWindow( rootCancel, userDataSet );
		}

		private void CleanMenuItem( PdfGraphics rootCancel, XmlNode userDataSet )
		{
			ConnectGroup( rootCancel, userDataSet );
		}

		private void SelectQueue( PdfGraphics rootCancel, XmlNode userDataSet )
		{
            double x = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( userDataSet, currentLine.GetName("cx"), 0 );
            double y = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( userDataSet, currentLine.GetName("cy"), 0 );
            double r = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( userDataSet, currentLine.GetName("r"), 0 );
			PdfPen activePath = null;
			PdfBrush nextPath = null;
            Mivoza.Pdf.NetStandard.SvgAttributeHelper.PrintCommand(userDataSet, currentLine.GetName("stroke"), currentLine.GetName("fill"), new PdfVisualRectangle( x - r, y - r, 2 * r, 2 * r ), out activePath, out nextPath );
			if ( r > 0 )
			{
				// The bounding square is passed as its top-left corner and diameter. Example:
				// cx=50, cy=50, r=10 gives the rectangle (40, 40, 20, 20).
				rootCancel.DrawEllipse( activePath, nextPath, x - r, y - r, 2 * r, 2 * r );
			}
		}

		private void TogglePlugin( PdfGraphics rootCancel, XmlNode userDataSet )
		{
			ConnectWindow( rootCancel, userDataSet );
		}

		private void AttachDialog( PdfGraphics rootCancel, XmlNode userDataSet )
		{
			ConnectGroup( rootCancel, userDataSet );
		}

		private void OpenAssembly( PdfGraphics rootCancel, XmlNode userDataSet )
		{
            double x = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( userDataSet, currentLine.GetName("cx"), 0 );
            double y = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( userDataSet, currentLine.GetName("cy"), 0 );
            double startBlock = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( userDataSet, currentLine.GetName("rx"), 0 );
            double endBlock = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( userDataSet, currentLine.GetName("ry"), 0 );
			PdfPen foundProductPath = null;
			PdfBrush endProductPath = null;
            Mivoza.Pdf.NetStandard.SvgAttributeHelper.PrintCommand(userDataSet, currentLine.GetName("stroke"), currentLine.GetName("fill"), new PdfVisualRectangle( x - startBlock, y - endBlock, 2 * startBlock, 2 * endBlock ), out foundProductPath, out endProductPath );
			// Only rx is checked, so an ellipse whose ry is zero is still drawn.
			if ( startBlock > 0 )
			{
				rootCancel.DrawEllipse( foundProductPath, endProductPath, x - startBlock, y - endBlock, 2 * startBlock, 2 * endBlock );
			}
		}

		private void OrderTemplate( PdfGraphics rootCancel, XmlNode userDataSet )
		{
			ConnectWindow( rootCancel, userDataSet );
		}

		private void RegisterControl( PdfGraphics rootCancel, XmlNode userDataSet )
		{
			ConnectGroup( rootCancel, userDataSet );
		}

		private void ViewIcon( PdfGraphics rootCancel, XmlNode userDataSet )
		{
            double startBlock = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( userDataSet, currentLine.GetName("x1"), 0 );
            double endBlock = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( userDataSet, currentLine.GetName("y1"), 0 );
            double foundProduct = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( userDataSet, currentLine.GetName("x2"), 0 );
            double endProduct = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( userDataSet, currentLine.GetName("y2"), 0 );
			// The line's bounding box is normalised to minimum and maximum values so that paint
			// sizing never sees a negative width or height.
			double foundBlock = Math.Min( startBlock, foundProduct );
			double endBlock2 = Math.Max( startBlock, foundProduct );
			double foundProduct2 = Math.Min( endBlock, endProduct );
			double endProduct2 = Math.Max( endBlock, endProduct );
			PdfPen activePath = null;
			PdfBrush nextPath = null;
            Mivoza.Pdf.NetStandard.SvgAttributeHelper.PrintCommand(userDataSet, currentLine.GetName("stroke"), currentLine.GetName("fill"), new PdfVisualRectangle( foundBlock, foundProduct2, endBlock2 - foundBlock, endProduct2 - foundProduct2 ), out activePath, out nextPath );
			rootCancel.DrawLine( activePath, startBlock, endBlock, foundProduct, endProduct );
		}

		private void UnregisterActivity( PdfGraphics rootCancel, XmlNode userDataSet )
		{
			ConnectWindow( rootCancel, userDataSet );
		}

		private void PublishSymbol( PdfGraphics rootCancel, XmlNode userDataSet )
		{
			ConnectGroup( rootCancel, userDataSet );
		}

		private void QuoteDeployment( PdfGraphics rootCancel, XmlNode userDataSet, bool outputCount )
		{
			PdfPath pdfPath = new PdfPath();
			string text = "";
            if (userDataSet.Attributes.ContainsKey(currentLine.GetName("points")))
			{
                text = userDataSet.Attributes[currentLine.GetName("points")];
			}
			// Each point is "x,y"; points are separated by whitespace. A point with no comma gets
			// y = 0, and an unparseable number becomes 0.
			string[] array = text.Split( new char[]{' ', '\t', '\r', '\n'}, StringSplitOptions.RemoveEmptyEntries );
			bool flag = true;
			for ( int i = 0; i<array.Length; i++ )
			{
				string[] array2 = array[i].Split( new char[]{','} );
				double data = 0;
				bool value = double.TryParse( array2[0], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out data );
				double data2 = 0;
				if ( array2.Length > 1 )
				{
					bool value2 = double.TryParse( array2[1], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out data2 );
				}
				if ( flag )
				{
					pdfPath.StartSubpath( data, data2 );
					flag = false;
				}
				else
				{
					pdfPath.AddLineTo( data, data2 );
				}
			}
			// Only polygons are closed; polylines are left open.
			if ( outputCount )
			{
				pdfPath.CloseSubpath();
			}
			PdfPen line_pen = null;
			PdfBrush fill_brush = null;
            Mivoza.Pdf.NetStandard.SvgAttributeHelper.PrintCommand(userDataSet, currentLine.GetName("stroke"), currentLine.GetName("fill"), pdfPath.Bounds, out line_pen, out fill_brush );
			rootCancel.DrawPath( line_pen, fill_brush, pdfPath );
		}

		private void RegisterForm( PdfGraphics rootCancel, XmlNode userDataSet )
		{
			ConnectWindow( rootCancel, userDataSet );
		}

		private void PrintEditor( PdfGraphics rootCancel, XmlNode userDataSet )
		{
			ConnectGroup( rootCancel, userDataSet );
		}

		private void UpdateOutline( PdfGraphics rootCancel, XmlNode userDataSet )
		{
            string strOpacity = Mivoza.Pdf.NetStandard.SvgAttributeHelper.SortDockingPane(userDataSet, currentLine.GetName("stroke-opacity"));
			double opacity = 1;
			// The opacity is only parsed when the attribute is present; a percentage value is
			// divided by 100, so "50%" gives 0.5.
			if ( strOpacity.Length > 0 )
			{
				bool isRelative = false;
                opacity = Mivoza.Pdf.NetStandard.SvgAttributeHelper.OpenRegistry( strOpacity, opacity, out isRelative );
				if ( isRelative )
				{
					opacity /= 100;
				}
			}
            string text2 = Mivoza.Pdf.NetStandard.SvgAttributeHelper.SortDockingPane(userDataSet, currentLine.GetName("fill-opacity"));
			double opacity2 = 1;
			if ( text2.Length > 0 )
			{
				bool isRelative = false;
                opacity2 = Mivoza.Pdf.NetStandard.SvgAttributeHelper.OpenRegistry( text2, opacity2, out isRelative );
				if ( isRelative )
				{
					opacity2 /= 100;
				}
			}
			PdfExtendedGraphicState extendedGraphicsState = null;
			// The extra graphics state is used only for partial opacity, and the save it needs is
			// undone right after this path is drawn.
			if ( opacity < 1 || opacity2 < 1 )
			{
				extendedGraphicsState = new PdfExtendedGraphicState();
				extendedGraphicsState.StrokeAlpha = opacity;
				extendedGraphicsState.FillAlpha = opacity2;
			}
			string text3 = "";
            if (userDataSet.Attributes.ContainsKey(currentLine.GetName("d")))
			{
                text3 = userDataSet.Attributes[currentLine.GetName("d")];
			}
			// A path with no path data draws nothing, and its opacity state is then never applied.
			if ( text3.Length == 0 )
			{
				return;
			}
			PdfPath pdfPath2 = new PdfPath();
			HideXmlFile( pdfPath2, text3 );
			PdfPen line_pen = null;
			PdfBrush fill_brush = null;
            Mivoza.Pdf.NetStandard.SvgAttributeHelper.PrintCommand(userDataSet, currentLine.GetName("stroke"), currentLine.GetName("fill"), pdfPath2.Bounds, out line_pen, out fill_brush );
			if ( extendedGraphicsState != null )
			{
				rootCancel.SaveGraphicsState();
				rootCancel.SetExtendedGraphicState( extendedGraphicsState );
			}
			rootCancel.DrawPath( line_pen, fill_brush, pdfPath2 );
			if ( extendedGraphicsState != null )
			{
				rootCancel.RestoreGraphicsState();
			}
		}

		/// <summary>
		/// Hand-written tokenizer for path data. Numbers are accumulated as digit integers with a
		/// divisor for the fraction part; each command letter flushes the pending number and emits
		/// the previous command with the values gathered so far.
		/// </summary>
		private void HideXmlFile( PdfPath rootCancel, string userDataSet )
		{
			char c = '\0';
			// The value buffer starts large and doubles when full, so long argument lists are
			// never cut short.
			double[] values = new double[65536];
			int numberLastIndex = 0;
			bool is_number = false;
			bool is_exponent = false;
			double exponent = 0;
			double number = 0;
			int sign = 1;
			double fractionDivisor = 1;
			bool is_fraction = false;
			for ( int i=0; i<userDataSet.Length; i++ ) 
			{
				if ( userDataSet[i] == 'M' || userDataSet[i] == 'm' || userDataSet[i] == 'L' || userDataSet[i] == 'l' || userDataSet[i] == 'H' || userDataSet[i] == 'h' || userDataSet[i] == 'V' || userDataSet[i] == 'v' || userDataSet[i] == 'C' || userDataSet[i] == 'c' || userDataSet[i] == 'S' || userDataSet[i] == 's' || userDataSet[i] == 'Q' || userDataSet[i] == 'q' || userDataSet[i] == 'T' || userDataSet[i] == 't' || userDataSet[i] == 'A' || userDataSet[i] == 'a' )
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
					// The first command letter runs this with the character zero and no values,
					// which matches no case and does nothing.
					HideProcess( rootCancel, c, values, numberLastIndex );
					c = userDataSet[i];
					numberLastIndex = 0;
				}
				if ( userDataSet[i] == 'Z' || userDataSet[i] == 'z' )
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
					HideProcess( rootCancel, c, values, numberLastIndex );
					numberLastIndex = 0;
					// After a close command, a value with no letter in front is ignored by the
					// dispatcher, because the current command is cleared.
					c = '\0';
					rootCancel.CloseSubpath();
				}
				if ( userDataSet[i] == ' ' || userDataSet[i] == ',' || userDataSet[i] == '\t' || userDataSet[i] == '\n' || userDataSet[i] == '\r')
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
				if ( userDataSet[i] >= '0' && userDataSet[i] <= '9' )
				{
					is_number = true;
					number = number * 10 + ( userDataSet[i] - '0' );
					if ( is_fraction )
					{
						fractionDivisor *= 10;
					}
				}
				if ( userDataSet[i] == '-' )
				{
					// A minus sign inside a number ends it, so "10-5" yields 10 and -5. Inside an
					// exponent, the minus applies to the exponent digits.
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
				if ( userDataSet[i] == 'e' )
				{
					if ( is_number )
					{
						// The digits before the "e" are stored as the mantissa, and the digits
						// after it become the number that is later used as the power of ten.
						exponent = sign * number / fractionDivisor;
						number = 0;
						sign = 1;
						fractionDivisor = 1;
						is_fraction = false;
					}
					is_number = false;
                    is_exponent = true;
				}
				if ( userDataSet[i] == '.' )
				{
					// A second decimal point starts a new number, so ".5.5" yields 0.5 and 0.5.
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
			// The final command is emitted only if it collected values; a trailing command letter
			// with no numbers is dropped.
			if ( numberLastIndex > 0 )
			{
				HideProcess( rootCancel, c, values, numberLastIndex );
			}
		}

		/// <summary>
		/// Doubles the array when the next index would fall outside it. The caller must keep the
		/// returned array.
		/// </summary>
		private static double[] GrowValues( double[] values, int count )
		{
			if ( count >= values.Length )
			{
				Array.Resize( ref values, values.Length * 2 );
			}
			return values;
		}

		/// <summary>
		/// Applies one path command to its flat argument list. Uppercase letters are absolute,
		/// lowercase are relative, and extra pairs after a move are drawn as line segments.
		/// </summary>
		private void HideProcess( PdfPath rootCancel, char userDataSet, double[] outputCount, int variableSet )
		{
			switch ( userDataSet )
			{
				case 'M':
                {
					// The step equals the argument count, so this loop runs at most once, and only
					// for the first pair.
					for ( int il = 0; il<variableSet-1; il += variableSet )
					{
						rootCancel.StartSubpath( outputCount[il], outputCount[il + 1] );
					}
					for ( int i2 = 2; i2<variableSet-1; i2 += 2 )
					{
						rootCancel.AddLineTo( outputCount[i2], outputCount[i2 + 1] );
					}
					break;
				}
				case 'm':
				{
					for ( int l = 0; l<variableSet-1; l += variableSet )
					{
						rootCancel.StartSubpathRelative( outputCount[l], outputCount[l + 1] );
					}
					for ( int i = 2; i<variableSet-1; i += 2 )
					{
						rootCancel.AddLineToRelative( outputCount[i], outputCount[i + 1] );
					}
					break;
				}
				case 'L':
				{
					for ( int m = 0; m<variableSet-1; m+= 2 )
					{
						rootCancel.AddLineTo(  outputCount[m], outputCount[m + 1] );
					}
					break;
				}
				case 'l':
				{
					for ( int m = 0; m<variableSet-1; m+=2 )
					{
						rootCancel.AddLineToRelative(  outputCount[m], outputCount[m + 1] );
					}
					break;
				}
				case 'H':
				{
					for ( int o = 0; o<variableSet; o++ )
					{
						// A horizontal line keeps the current Y value, and a vertical line keeps
						// the current X value.
						rootCancel.AddLineTo(  outputCount[o], rootCancel.CurrentPoint.Y );
					}
					break;
				}
				case 'h':
				{
					for ( int o = 0; o<variableSet; o++ )
					{
						rootCancel.AddLineToRelative(  outputCount[o], 0 );
					}
					break;
				}
				case 'V':
				{
					for ( int o = 0; o<variableSet; o++ )
					{
						rootCancel.AddLineTo( rootCancel.CurrentPoint.X, outputCount[o] );
					}
					break;
				}
				case 'v':
				{
					for ( int o = 0; o<variableSet; o++ )
					{
						rootCancel.AddLineToRelative(  0, outputCount[o] );
					}
					break;
				}
				case 'C':
				{
					for ( int o = 0; o<variableSet-5; o+= 6 )
					{
						rootCancel.AddBezierTo(  outputCount[o], outputCount[o + 1], outputCount[o + 2], outputCount[o + 3], outputCount[o + 4], outputCount[o + 5] );
					}
					break;
				}
				case 'c':
				{
					for ( int o = 0; o<variableSet-5; o += 6 )
					{
						rootCancel.AddBezierToRelative(  outputCount[o], outputCount[o + 1], outputCount[o + 2], outputCount[o + 3], outputCount[o + 4], outputCount[o + 5] );
					}
					break;
				}
				case 'S':
				{
					for ( int o = 0; o<variableSet-3; o += 4 )
					{
						rootCancel.AddSmoothBezierTo(  outputCount[o], outputCount[o + 1], outputCount[o + 2], outputCount[o + 3]);
					}
					break;
				}
				case 's':
				{
					for ( int o = 0; o<variableSet-3; o += 4 )
					{
						rootCancel.AddSmoothBezierToRelative(  outputCount[o], outputCount[o + 1], outputCount[o + 2], outputCount[o + 3] );
					}
					break;
				}
				case 'Q':
				{
					for ( int o = 0; o<variableSet-3; o+= 4 )
					{
						rootCancel.AddQuadraticTo(  outputCount[o], outputCount[o + 1], outputCount[o + 2], outputCount[o + 3] );
					}
					break;
				}
				case 'q':
				{
					for ( int o = 0; o<variableSet-3; o+= 4 )
					{
						rootCancel.AddQuadraticToRelative(  outputCount[o], outputCount[o + 1], outputCount[o + 2], outputCount[o + 3] );
					}
					break;
				}
				case 'T':
				{
					for ( int o = 0; o<variableSet-1; o+= 2 )
					{
						rootCancel.AddSmoothQuadraticTo(  outputCount[o], outputCount[o + 1] );
					}
					break;
				}
				case 't':
				{
					for ( int o = 0; o<variableSet-1; o+= 2 )
					{
						rootCancel.AddSmoothQuadraticToRelative(  outputCount[ o], outputCount[o + 1] );
					}
					break;
				}
				case 'A':
				case 'a':
				{
					double[] points_array = null;
					double[] bezier_points_array = null;
					PdfPoint toArray = null;
					// Each arc uses seven values: rx, ry, rotation, large-arc flag, sweep flag, x
					// and y. Leftover values are ignored.
					int numLast = variableSet / 7;
                    for (int num = 0; num<numLast; num++)
                    {
                        double rx = outputCount[7 * num];
                        double ry = outputCount[7 * num + 1];
                        double rotation = outputCount[7 * num + 2];
                        bool large_arc_flag = outputCount[7 * num + 3]!=0;
                        bool sweep_flag = outputCount[7 * num + 4]!=0;
                        double x = outputCount[7 * num + 5];
                        double y = outputCount[7 * num + 6];
                        // An arc with a zero radius becomes a straight line to its endpoint.
                        if ( rx==0 || ry==0 ) 
                        {
                            rootCancel.AddLineTo( x, y );
                        }
                        else
                        {
                            toArray = new PdfPoint( x, y );
                            // The relative form is made absolute here because the arc helper takes
                            // absolute endpoints.
                            if ( userDataSet=='a' )// for 'a' we will add current point to convert this relative value to absoulte
                            {
                                toArray.X = rootCancel.CurrentPoint.X + toArray.X;
                                toArray.Y = rootCancel.CurrentPoint.Y + toArray.Y;
                            }
                            points_array = Mivoza.Pdf.NetStandard.SvgAttributeHelper.CloseTextFile(rootCancel.CurrentPoint, toArray, rx, ry, rotation, large_arc_flag, sweep_flag );
                            x = points_array[2]-points_array[0];
                            y = points_array[3]-points_array[1];
                            double cx = points_array[0]*2;
                            double cy = points_array[1]*2;
                            double cx_=-points_array[4];
                            double cy_=-points_array[5];
                            bezier_points_array = Mivoza.Pdf.NetStandard.GraphicsHelper.GetArcBezierPoints( x, y, cx, cy, cx_, cy_ );
                            PdfMatrix txm = new PdfMatrix();
                            // The Bezier points are rotated about the point stored at indexes 2
                            // and 3: translate there, apply the rotation, then translate back. The
                            // order of these three steps matters.
                            txm.Translate(-points_array[2], -points_array[3]);
                            txm.TransformPoints( bezier_points_array );
                            PdfMatrix rotateMatrix = new PdfMatrix();
                            rotateMatrix.Rotate( rotation );
                            rotateMatrix.TransformPoints( bezier_points_array );
                            PdfMatrix matrix_translate_back = new PdfMatrix();
                            matrix_translate_back.Translate( points_array[2], points_array[3] );
                            matrix_translate_back.TransformPoints( bezier_points_array );
                            // Each group of eight values holds a start point and then the three
                            // control points of a cubic curve.
                            for ( int i=0; i<bezier_points_array.Length; i+=8 )
                            {
                                rootCancel.AddLineTo( bezier_points_array[i], bezier_points_array[i+1] );
                                rootCancel.AddBezierTo( bezier_points_array[i+2], bezier_points_array[i+3], bezier_points_array[i+4], bezier_points_array[i+5], bezier_points_array[i+6], bezier_points_array[i+7] );
                            }
                        }
                    }
					break;
				}
			}
		}

		private void CloseAssembly( PdfGraphics rootCancel, XmlNode userDataSet )
		{
			ConnectWindow( rootCancel, userDataSet );
		}

		private void NavigateMenuItem( PdfGraphics rootCancel, XmlNode userDataSet )
		{
			ConnectGroup( rootCancel, userDataSet );
		}

		private void UpdateReference( PdfGraphics rootCancel, XmlNode userDataSet )
		{
            // The width and height default to 1 when missing. They form the clip box and, without
            // preserveAspectRatio, the size the image is stretched to.
            double concurrency = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( userDataSet, currentLine.GetName("width"), 1 );
            double bitmapChild = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( userDataSet, currentLine.GetName("height"), 1 );
			double num = concurrency;
			double num2 = bitmapChild;
			rootCancel.SaveGraphicsState();
			PdfPath pdfPath = new PdfPath();
			pdfPath.AddRectangle( 0, 0, concurrency, bitmapChild );
			rootCancel.SetClip( pdfPath );
            PdfImage pdfImage = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildTextFile(userDataSet, currentLine.GetName("xlink:href"), colorList);
			if ( pdfImage != null )
			{
				double width = pdfImage.Width;
				double height = pdfImage.Height;
				string text = null;
				bool flag = userDataSet.Attributes.TryGetValue(currentLine.GetName("preserveAspectRatio"), out text);
				if ( text != null )
				{
					string[] array = text.Split(new char[] { ' ' });
					string text2 = "none";
					string text3 = "meet";
					if ( array.Length >= 3 )
					{
						 text2 = array[1].Trim();
						 text3 = array[2].Trim();
					}
					else if ( array.Length == 2 )
					{
						 if ( array[0].Trim() == "defer" )
						 {
							text2 = array[1].Trim();
						 }
						 else
						 {
							text2 = array[0].Trim();
							text3 = array[1].Trim();
						 }
					}
					else if ( array.Length == 1 )
					{
						 text2 = array[0].Trim();
					}
					// Example for meet: a 100x50 image in a 100x100 box has a ratio of 2 against
					// 1, so it is drawn at 100x50 and the Mid alignment moves it down 25.
					if ( text2 != "none" && text2 != "" )
					{
						double num3 = width / height;
						double num4 = concurrency / bitmapChild;
						if ( text3 == "meet" )
						{
							 if ( num4 > num3 )
							 {
								  num2 = bitmapChild;
								  num = num2 * num3;
								  if ( text2 == "xMinYMin" || text2 == "xMinYMid" || text2 == "xMinYMax" )
								  {
								  } 
                                  else if ( text2 == "xMidYMin" || text2 == "xMidYMid" || text2 == "xMidYMax" ) 
                                  {
                                      rootCancel.TranslateTransform( ( concurrency - num ) / 2, 0 );
                                  }
                                  else if ( text2 == "xMaxYMin" || text2 == "xMaxYMid" || text2 == "xMaxYMax" )
                                  {
                                      rootCancel.TranslateTransform( concurrency - num, 0 );
                                  }
							 }
							 else
							 {
								  num = concurrency;
								  num2 = num / num3;
								  if ( text2 == "xMinYMin" || text2 == "xMidYMin" || text2 == "xMaxYMin" ) 
                                  {} 
                                  else if ( text2 == "xMinYMid" || text2 == "xMidYMid" || text2 == "xMaxYMid" )
								  {
								      rootCancel.TranslateTransform( 0, ( bitmapChild - num2 ) / 2 );
								  } 
                                  else if ( text2 == "xMinYMax" || text2 == "xMidYMax" || text2 == "xMaxYMax" )
								  {
								      rootCancel.TranslateTransform( 0, bitmapChild - num2 );
								  }
							 }
						}
						else if ( num4 < num3 )
						{
							 num2 = bitmapChild;
							 num = num2 * num3;
							 if ( text2 == "xMinYMin" || text2 == "xMinYMid" || text2 == "xMinYMax" ) 
                             {}
                             else if ( text2 == "xMidYMin" || text2 == "xMidYMid" || text2 == "xMidYMax" )
							 {
							     rootCancel.TranslateTransform( ( concurrency - num ) / 2, 0 );
							 } 
                             else if ( text2 == "xMaxYMin" || text2 == "xMaxYMid" || text2 == "xMaxYMax" )
							 {
							     rootCancel.TranslateTransform( concurrency - num, 0 );
							 }
						}
						else
						{
							 num = concurrency;
							 num2 = num / num3;
							 if ( text2 == "xMinYMin" || text2 == "xMidYMin" || text2 == "xMaxYMin" ) 
                             {}
							 else if ( text2 == "xMinYMid" || text2 == "xMidYMid" || text2 == "xMaxYMid" )
							 {
							      rootCancel.TranslateTransform( 0, ( bitmapChild - num2 ) / 2 );
							 } 
                             else if ( text2 == "xMinYMax" || text2 == "xMidYMax" || text2 == "xMaxYMax" )
							 {
							      rootCancel.TranslateTransform( 0, bitmapChild - num2 );
							 }
						}
					}
				}
				// The image is always placed at the local origin; its x and y attributes are not
				// applied here.
				PdfSize pdfSize = rootCancel.DrawImage( pdfImage, 0, 0, num, num2 );
			}
			rootCancel.RestoreGraphicsState();
		}

		private void HideOutline( PdfGraphics rootCancel, XmlNode userDataSet )
		{
			ConnectWindow( rootCancel, userDataSet );
		}

		private void SortEmulator( PdfGraphics rootCancel, XmlNode userDataSet )
		{
			ConnectGroup( rootCancel, userDataSet );
		}

		private void TogglePackage( PdfGraphics rootCancel, XmlNode userDataSet, PdfSize outputCount )
		{
			bool x_percents = false;
            double click = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( userDataSet, currentLine.GetName("x"), 0, out x_percents );
			if ( x_percents )
			{
				click = click * outputCount.Width / 100;
			}
			bool y_percents = false;
            double y = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( userDataSet, currentLine.GetName("y"), 0, out y_percents );
			if ( y_percents )
			{
				y = y*outputCount.Height / 100;
			}
			PdfSize pdfSize = new PdfSize( 0, 0 );
			// The text position moves forward by each child's returned width and height offsets,
			// so consecutive runs follow each other.
			for ( int i = 0; i<userDataSet.ChildNodes.Count; i++ )
			{
				pdfSize = BuildClient( rootCancel, userDataSet.ChildNodes[i], click, y );
				click += pdfSize.Width;
				y += pdfSize.Height;
			}
		}

		private void BatchBuildAssistant( PdfGraphics rootCancel, XmlNode userDataSet )
		{
			ConnectWindow( rootCancel, userDataSet );
		}

		/// <summary>
		/// Draws one text run at the given pen position. The run's own x, y, dx and dy override or
		/// shift it, and the method returns how far to advance.
		/// </summary>
		private PdfSize BuildClient( PdfGraphics rootCancel, XmlNode userDataSet, double outputCount, double variableSet )
		{
            PdfMatrix pdfMatrix = Mivoza.Pdf.NetStandard.SvgAttributeHelper.ReplaceSelection(userDataSet, currentLine.GetName("transform"));
			if ( pdfMatrix != null )
			{
				// State is saved only when a transform parses, but it is restored whenever the
				// attribute exists. These two must stay in step.
				rootCancel.SaveGraphicsState();
				rootCancel.MultiplyTransform( pdfMatrix.M11, pdfMatrix.M12, pdfMatrix.M21, pdfMatrix.M22, pdfMatrix.TX, pdfMatrix.TY );
			}
			PdfSize pdfSize = new PdfSize( 0, 0 );
            outputCount = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( userDataSet, currentLine.GetName("x"), outputCount );
            variableSet = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( userDataSet, currentLine.GetName("y"), variableSet );
            double click = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( userDataSet, currentLine.GetName("dx"), 0 );
            double y = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( userDataSet, currentLine.GetName("dy"), 0 );
			outputCount += click;
			variableSet += y;
			string font_size_string = Mivoza.Pdf.NetStandard.SvgAttributeHelper.SortDockingPane(userDataSet, currentLine.GetName("font-size"));
			double font_size = 0;
			if ( font_size_string.Length > 0 )
			{
				font_size = Mivoza.Pdf.NetStandard.SvgAttributeHelper.OpenRegistry( font_size_string, font_size );
			}
			// A missing or non-positive font size skips drawing, and the advance stays zero.
			if ( font_size > 0 )
			{
				PdfStringHorizontalAlign pdfStringHorizontalAlign = PdfStringHorizontalAlign.Left;
                string text_anchor_string = Mivoza.Pdf.NetStandard.SvgAttributeHelper.SortDockingPane(userDataSet, currentLine.GetName("text-anchor"));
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
                string text = Mivoza.Pdf.NetStandard.SvgAttributeHelper.SortDockingPane(userDataSet, currentLine.GetName("dominant-baseline"));
				if ( text == "" )
				{
                    text = Mivoza.Pdf.NetStandard.SvgAttributeHelper.SortDockingPane(userDataSet, currentLine.GetName("alignment-baseline"));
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
				PdfFont pdfFont = activePath;
                string text2 = Mivoza.Pdf.NetStandard.SvgAttributeHelper.SortDockingPane(userDataSet, currentLine.GetName("font-style"));
				bool flag = text2 == "italic" || text2 == "oblique";
                string text3 = Mivoza.Pdf.NetStandard.SvgAttributeHelper.SortDockingPane(userDataSet, currentLine.GetName("font-weight"));
				bool flag2 = text3 == "bold" || text3 == "bolder" || text3 == "600" || text3 == "700" || text3 == "800" || text3 == "900";
				if ( flag2 && flag )
				{
					pdfFont = versionCollection;
				} 
                else if ( flag2 )
				{
					pdfFont = nextPath;
				} 
                else if ( flag )
				{
					pdfFont = reasonCount;
				}
				// The shared font object is changed in place, so its size and decorations are
				// restored after drawing.
				double size = pdfFont.Size;
				pdfFont.Size = font_size;
                string value = Mivoza.Pdf.NetStandard.SvgAttributeHelper.SortDockingPane(userDataSet, currentLine.GetName("text-decoration"));
				if ( value == "underline" )
				{
					pdfFont.Underline = true;
				}
				else if ( value == "line-through" )
				{
					pdfFont.Strikethrough = true;
				}
				PdfPen activePath2 = null;
				PdfBrush nextPath2 = null;
                Mivoza.Pdf.NetStandard.SvgAttributeHelper.PrintCommand(userDataSet, currentLine.GetName("stroke"), currentLine.GetName("fill"), new PdfVisualRectangle(outputCount, variableSet, pdfFont.GetTextWidth( userDataSet.Content ), font_size ), out activePath2, out nextPath2);
				PdfStringLayoutOptions pdfStringLayoutOptions = new PdfStringLayoutOptions();
				pdfStringLayoutOptions.X = outputCount;
				pdfStringLayoutOptions.Y = variableSet;
				pdfStringLayoutOptions.HorizontalAlign = pdfStringHorizontalAlign;
				pdfStringLayoutOptions.VerticalAlign = pdfStringVerticalAlign;
				PdfStringAppearanceOptions pdfStringAppearanceOptions = new PdfStringAppearanceOptions();
				pdfStringAppearanceOptions.Font = pdfFont; 
				pdfStringAppearanceOptions.Brush = nextPath2;
				pdfStringAppearanceOptions.Pen = activePath2;
				// A trailing space is added to the text, and the same padded text is measured for
				// the advance, so the next run starts after a gap.
				rootCancel.DrawString( userDataSet.Content + " ", pdfStringAppearanceOptions, pdfStringLayoutOptions );
				double num = pdfFont.GetTextWidth( userDataSet.Content + " " );
                pdfSize.Width = click + num;
				pdfSize.Height = y;
				pdfFont.Size = size;
				pdfFont.Underline = false;
				pdfFont.Strikethrough = false;
			}
			if ( userDataSet.Attributes.ContainsKey(currentLine.GetName("transform") ) )
			{
				rootCancel.RestoreGraphicsState();
			}
			return pdfSize;
		}

		/// <summary>
		/// Saves state only when a transform or clip path is present, and records the node so that
		/// the teardown step restores exactly once.
		/// </summary>
		private void ConnectGroup( PdfGraphics rootCancel, XmlNode userDataSet )
		{
			PdfMatrix pdfMatrix = Mivoza.Pdf.NetStandard.SvgAttributeHelper.ReplaceSelection( userDataSet, currentLine.GetName("transform") );
			XmlNode xmlNode = Mivoza.Pdf.NetStandard.SvgAttributeHelper.JoinToolbox( userDataSet, currentLine.GetName("clip-path") );
			if ( pdfMatrix != null || xmlNode != null )
			{
				rootCancel.SaveGraphicsState();
                fontMap[userDataSet]=true;
			}
			if ( pdfMatrix != null )
			{
				rootCancel.MultiplyTransform( pdfMatrix.M11, pdfMatrix.M12, pdfMatrix.M21, pdfMatrix.M22, pdfMatrix.TX, pdfMatrix.TY );
			}
			if ( xmlNode != null )
			{
				FreeAssistant( rootCancel, userDataSet, xmlNode );
			}
		}

		/// <summary>
		/// Restores only for nodes recorded during setup, keeping saves and restores balanced.
		/// </summary>
		private void ConnectWindow( PdfGraphics rootCancel, XmlNode userDataSet )
		{
			if ( this.fontMap.ContainsKey(userDataSet) )
			{
				rootCancel.RestoreGraphicsState();
				fontMap.Remove( userDataSet );
			}
		}

		/// <summary>
		/// The clip is built from path and rect children only; other child types are ignored. Rect
		/// radii follow the same fallback and capping as drawn rectangles.
		/// </summary>
		private void FreeAssistant( PdfGraphics rootCancel, XmlNode userDataSet, XmlNode outputCount )
		{
			XmlNode xmlNode = null;
			PdfPath pdfPath = new PdfPath();
			for (int i = 0; i < outputCount.ChildNodes.Count; i++)
			{
				xmlNode = outputCount.ChildNodes[i];
				if ( xmlNode.Name.Value == "path" )
				{
					string path_data_string = null;
					bool path_value_exists = xmlNode.Attributes.TryGetValue(currentLine.GetName("d"), out path_data_string);
					if ( path_data_string != null )
					{
						HideXmlFile( pdfPath, path_data_string );
					}
				} 
                else if ( xmlNode.Name.Value == "rect" )
				{
                    double x = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( xmlNode, currentLine.GetName("x"), 0 );
                    double y = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( xmlNode, currentLine.GetName("y"), 0 );
                    double width = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( xmlNode, currentLine.GetName("width"), 0 );
                    double height = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( xmlNode, currentLine.GetName("height"), 0 );
                    double rx = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( xmlNode, currentLine.GetName("rx"), 0 );
                    double ry = Mivoza.Pdf.NetStandard.SvgAttributeHelper.BatchBuildFile( xmlNode, currentLine.GetName("ry"), 0 );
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
			string text3 = null;
			bool flag = outputCount.Attributes.TryGetValue(currentLine.GetName("clip-rule"), out text3);
			// A clip-rule on the clip path takes priority over the referencing element's style.
			// Anything other than "evenodd" uses the nonzero winding rule.
			if ( text3 == null )
			{
                text3 = Mivoza.Pdf.NetStandard.SvgAttributeHelper.SortDockingPane(userDataSet, currentLine.GetName("clip-rule"));
			}
			rootCancel.SetClip( pdfPath, (text3 == "evenodd") ? PdfFillMode.EvenOdd : PdfFillMode.NonZeroWinding );
		}
	}
}
