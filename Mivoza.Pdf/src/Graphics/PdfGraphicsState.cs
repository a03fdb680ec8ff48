/*
 * Tracks the graphics and text state already written to a PDF content stream, so drawing code
 * emits only the operators whose values differ from what is in effect. The default constructor
 * sets the initial values and the copy constructor produces an independent snapshot.
 * WritePenSettings and WriteBrushSettings compare a pen or brush with the tracked stroke or fill
 * values. They write the operators that differ to the stream, then update the fields to match. The
 * fields mirror what the stream holds, so an operator written outside these methods leaves them
 * out of step, and later calls may skip output.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.NetStandard;
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Graphics
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PdfGraphicsState
	{
		/// <summary>
		/// Clip path carried with the state; the copy constructor shares this object rather than
		/// copying it.
		/// </summary>
		private PdfPathVisualObject clipPath;

		private string stateResourceId;

		/// <summary>
		/// Current stroke color components, one per component of strokeColorSpace; the default
		/// single zero is black in DeviceGray.
		/// </summary>
		private double[] strokeColor;

		private PdfColorSpace strokeColorSpace;

		/// <summary>
		/// Resource name of the stroke pattern, empty by default.
		/// </summary>
		private string strokePatternColorId;

		private string strokeColorSpaceId;

		private double[] fillColor;

		private PdfColorSpace fillColorSpace;

		private string fillPatternColorId;

		private string fillColorSpaceId;

		private double lineWidth;

		private double miterLimit;

		private PdfLineCap lineCap;

		private PdfLineJoin lineJoin;

		private PdfBlendMode blendMode;

		private double strokeAlpha;

		private double fillAlpha;

		private double dashPhase;

		private double[] dashPattern;

		/// <summary>
		/// Starts as the identity matrix and is rebuilt, not shared, by the copy constructor.
		/// </summary>
		private PdfMatrix ctm;

		private Mivoza.Pdf.Core.Cos.PdfCosDictionary fontDictionary;

		private double fontSize;

		private string fontDictionaryId;

		private PdfMatrix tm;

		private PdfMatrix tlm;

		private double characterSpacing;

		private double wordSpacing;

		private double horizontalScaling;

		private double textLeading;

		private PdfTextRenderingMode textRenderingMode;

		private double textRise;

		private int clipDepth;

		internal string StateResourceID => stateResourceId;

		public virtual double[] StrokeColor => strokeColor;

		public PdfColorSpace StrokeColorSpace
		{
			get
			{
				return strokeColorSpace;
			}
			set
			{
				strokeColorSpace = value;
			}
		}

		public string StrokePatternColorID => strokePatternColorId;

		public string StrokeColorSpaceID => strokeColorSpaceId;

		public virtual double[] FillColor => fillColor;

		public PdfColorSpace FillColorSpace
		{
			get
			{
				return fillColorSpace;
			}
			set
			{
				fillColorSpace = value;
			}
		}

		public string FillPatternColorID => fillPatternColorId;

		public string FillColorSpaceID => fillColorSpaceId;

		public double LineWidth => lineWidth;

		public double MiterLimit => miterLimit;

		public PdfLineCap LineCap
		{
			get
			{
				return lineCap;
			}
			set
			{
				lineCap = value;
			}
		}

		public PdfLineJoin LineJoin
		{
			get
			{
				return lineJoin;
			}
			set
			{
				lineJoin = value;
			}
		}

		public PdfBlendMode BlendMode => blendMode;

		public double StrokeAlpha => strokeAlpha;

		public double FillAlpha => fillAlpha;

		public double DashPhase
		{
			get
			{
				return dashPhase;
			}
			set
			{
				dashPhase = value;
			}
		}

		public double[] DashPattern
		{
			get
			{
				return dashPattern;
			}
			set
			{
				dashPattern = value;
			}
		}

		public PdfMatrix CTM => ctm;

		public Mivoza.Pdf.Core.Cos.PdfCosDictionary FontDictionary => fontDictionary;

		public double FontSize => fontSize;

		public string FontDictionaryID => fontDictionaryId;

		public PdfMatrix Tm => tm;

		public PdfMatrix Tlm => tlm;

		public double CharacterSpacing => characterSpacing;

		public double WordSpacing => wordSpacing;

		public double HorizontalScaling => horizontalScaling;

		public double TextLeading => textLeading;

		public PdfTextRenderingMode TextRenderingMode => textRenderingMode;

		public double TextRise => textRise;

		public int ClipDepth => clipDepth;

		/// <summary>
		/// Starts from the PDF initial values: black DeviceGray for stroke and fill, full opacity,
		/// line width 1, miter limit 10, solid lines (null dash pattern), identity matrices, and
		/// horizontal scaling stored as the factor 1.0. The font is unset, so fontSize stays 0 and
		/// fontDictionary null.
		/// </summary>
		public PdfGraphicsState()
		{
			strokeColorSpace = new PdfGrayColorSpace();
			strokeColorSpaceId = "/DeviceGray";
			strokePatternColorId = "";
			strokeColor = new double[1];
			fillColorSpace = new PdfGrayColorSpace();
			fillColorSpaceId = "/DeviceGray";
			fillPatternColorId = "";
			fillColor = new double[1];
			strokeAlpha = 1.0;
			fillAlpha = 1.0;
			lineWidth = 1.0;
			lineCap = PdfLineCap.Flat;
			lineJoin = PdfLineJoin.Miter;
			dashPhase = 0.0;
			dashPattern = null;
			miterLimit = 10.0;
			ctm = new PdfMatrix();
			tm = new PdfMatrix();
			tlm = new PdfMatrix();
			characterSpacing = 0.0;
			wordSpacing = 0.0;
			horizontalScaling = 1.0;
			textLeading = 0.0;
			textRenderingMode = PdfTextRenderingMode.FillText;
			textRise = 0.0;
			clipDepth = 0;
			blendMode = PdfBlendMode.Normal;
			stateResourceId = "";
			clipPath = null;
		}

		/// <summary>
		/// Color and dash arrays are cloned and the three matrices are rebuilt with the PdfMatrix
		/// copy constructor. Editing the copy's arrays or calling Multiply on its matrices
		/// therefore leaves the source untouched. Color spaces, the font dictionary and the clip
		/// path object are shared by reference. A null color or dash array in the source stays null
		/// here.
		/// </summary>
		public PdfGraphicsState(PdfGraphicsState source)
		{
			strokeColorSpace = source.StrokeColorSpace;
			strokeColorSpaceId = source.StrokeColorSpaceID;
			strokePatternColorId = source.StrokePatternColorID;
			if (source.StrokeColor != null)
			{
				strokeColor = (double[])source.StrokeColor.Clone();
			}
			fillColorSpace = source.FillColorSpace;
			fillColorSpaceId = source.FillColorSpaceID;
			fillPatternColorId = source.FillPatternColorID;
			if (source.FillColor != null)
			{
				fillColor = (double[])source.FillColor.Clone();
			}
			strokeAlpha = source.StrokeAlpha;
			fillAlpha = source.FillAlpha;
			lineWidth = source.LineWidth;
			lineCap = source.LineCap;
			lineJoin = source.LineJoin;
			dashPhase = source.DashPhase;
			if (source.DashPattern != null)
			{
				dashPattern = (double[])source.DashPattern.Clone();
			}
			miterLimit = source.MiterLimit;
			ctm = new PdfMatrix(source.CTM);
			tm = new PdfMatrix(source.Tm);
			tlm = new PdfMatrix(source.Tlm);
			characterSpacing = source.CharacterSpacing;
			wordSpacing = source.WordSpacing;
			horizontalScaling = source.HorizontalScaling;
			textLeading = source.TextLeading;
			textRenderingMode = source.TextRenderingMode;
			textRise = source.TextRise;
			fontSize = source.FontSize;
			fontDictionaryId = source.FontDictionaryID;
			fontDictionary = source.FontDictionary;
			clipDepth = source.ClipDepth;
			blendMode = source.BlendMode;
			stateResourceId = source.StateResourceID;
			clipPath = source.clipPath;
		}

		/// <summary>
		/// Brings the stroke state in line with the pen, writing one operator per differing
		/// setting. A null pen writes nothing, and a pen with a null color changes only the line
		/// settings.
		/// </summary>
		internal void WritePenSettings(Stream stream, PdfPen pen, PdfContentStreamContainer currentContainer)
		{
			if (pen == null)
			{
				return;
			}
			if (pen.Color != null)
			{
				string colorSpaceName = "";
				string patternName = null;
				double[] paintColor = null;
				// Pattern colors need the pattern's resource name as well as a color space name.
				// For an uncolored tiling pattern the pen must also supply the color the pattern
				// is painted with.
				if (pen.Color.ColorSpace.Type == PdfColorSpaceType.Pattern)
				{
					PdfPattern pattern = (pen.Color.ColorSpace as PdfPatternColorSpace).Pattern;
					if (pattern is PdfUncoloredTilingPattern)
					{
						PdfPatternPen patternPen = pen as PdfPatternPen;
						// An uncolored pattern cannot be drawn without a paint color, so this
						// fails with ArgumentException before anything is written to the stream.
						if (patternPen.UncoloredPatternPaintColor == null)
						{
							throw new System.ArgumentException("The pattern pen uses an uncolored pattern but it does not specify a color for painting the pattern.");
						}
						paintColor = patternPen.UncoloredPatternPaintColor.ColorComponents;
						string paintColorSpaceName = currentContainer.GetColorSpaceResourceName(patternPen.UncoloredPatternPaintColor.ColorSpace);
						// Entry 1 of the pattern color space's array is then overwritten with the
						// paint color space's resource name. The space written for the pattern
						// thus names the base space that the paint color components belong to.
						colorSpaceName = currentContainer.GetColorSpaceResourceName(pen.Color.ColorSpace);
						(pen.Color.ColorSpace as PdfPatternColorSpace).CosArray[1] = new PdfCosName(paintColorSpaceName);
					}
					else
					{
						// Colored patterns carry their own colors and use the plain /Pattern space
						// name.
						colorSpaceName = "/Pattern";
					}
					patternName = currentContainer.GetPatternResourceName(pattern);
				}
				else
				{
					colorSpaceName = currentContainer.GetColorSpaceResourceName(pen.Color.ColorSpace);
				}
				// Resource names are resolved above, before this comparison; when the color counts
				// as unchanged, no color operator is written.
				if (!pen.Color.Equals(strokeColor))
				{
					// The color space operator goes first because in PDF selecting a color space
					// resets the current color to that space's initial value. It is skipped when
					// the space equals the tracked one.
					if (!pen.Color.ColorSpace.Equals(strokeColorSpace))
					{
						GraphicsHelper.SetStrokeColorSpace(stream, colorSpaceName);
					}
					strokeColor = pen.Color.ColorComponents;
					strokeColorSpace = pen.Color.ColorSpace;
					// Three cases: a plain color writes its components; a colored pattern writes
					// only the pattern name; an uncolored pattern writes the pattern name together
					// with the paint color components.
					if (patternName == null)
					{
						GraphicsHelper.SetStrokeColor(stream, strokeColorSpace, strokeColor, 0, strokeColor.Length);
					}
					else if (paintColor == null)
					{
						GraphicsHelper.SetStrokePattern(stream, strokeColorSpace, patternName, null, 0, 0);
					}
					else
					{
						GraphicsHelper.SetStrokePattern(stream, strokeColorSpace, patternName, paintColor, 0, paintColor.Length);
					}
				}
			}
			// Each line setting is compared and written on its own, so changing only the width
			// emits just the width operator.
			if (pen.Width != lineWidth)
			{
				lineWidth = pen.Width;
				GraphicsHelper.SetLineWidth(stream, lineWidth);
			}
			if (pen.LineCap != lineCap)
			{
				lineCap = pen.LineCap;
				// Line cap and join are written as their integer enum values.
				GraphicsHelper.SetLineCap(stream, (int)lineCap);
			}
			if (pen.LineJoin != lineJoin)
			{
				lineJoin = pen.LineJoin;
				GraphicsHelper.SetLineJoin(stream, (int)lineJoin);
			}
			// The pen's dash array is cloned before being stored, so later edits to the pen's
			// array do not alter the tracked pattern. A null pattern is passed on as null together
			// with the pen's offset.
			if (pen.DashOffset != dashPhase || pen.DashPattern != dashPattern)
			{
				dashPhase = pen.DashOffset;
				dashPattern = ((pen.DashPattern != null) ? ((double[])pen.DashPattern.Clone()) : null);
				GraphicsHelper.SetDashPattern(stream, dashPattern, dashPhase);
			}
		}

		/// <summary>
		/// Fill counterpart of WritePenSettings, with the same pattern handling and color space
		/// ordering applied to the fill operators. A brush has no line settings, so only the color
		/// can be written. A null brush or a brush with a null color writes nothing.
		/// </summary>
		internal void WriteBrushSettings(Stream stream, PdfBrush brush, PdfContentStreamContainer currentContainer)
		{
			if (brush != null && brush.Color != null)
			{
				string colorSpaceName = "";
				string patternName = null;
				double[] paintColor = null;
				if (brush.Color.ColorSpace.Type == PdfColorSpaceType.Pattern)
				{
					PdfPattern pattern = (brush.Color.ColorSpace as PdfPatternColorSpace).Pattern;
					if (pattern is PdfUncoloredTilingPattern)
					{
						PdfPatternBrush patternBrush = brush as PdfPatternBrush;
						// An uncolored tiling pattern with no paint color fails here with
						// ArgumentException before any output.
						if (patternBrush.UncoloredPatternPaintColor == null)
						{
							throw new System.ArgumentException("The pattern brush uses an uncolored pattern but it does not specify a color for painting the pattern.");
						}
						paintColor = patternBrush.UncoloredPatternPaintColor.ColorComponents;
						string paintColorSpaceName = currentContainer.GetColorSpaceResourceName(patternBrush.UncoloredPatternPaintColor.ColorSpace);
						// As for the pen, entry 1 of the pattern space array below is replaced
						// with the paint color space's resource name.
						colorSpaceName = currentContainer.GetColorSpaceResourceName(brush.Color.ColorSpace);
						(brush.Color.ColorSpace as PdfPatternColorSpace).CosArray[1] = new PdfCosName(paintColorSpaceName);
					}
					else
					{
						colorSpaceName = "/Pattern";
					}
					patternName = currentContainer.GetPatternResourceName(pattern);
				}
				else
				{
					colorSpaceName = currentContainer.GetColorSpaceResourceName(brush.Color.ColorSpace);
				}
				// Components and color space are replaced only when a change is written; otherwise
				// the tracked fill state stays as it was.
				if (!brush.Color.Equals(fillColor))
				{
					if (!brush.Color.ColorSpace.Equals(fillColorSpace))
					{
						GraphicsHelper.SetFillColorSpace(stream, colorSpaceName);
					}
					fillColor = brush.Color.ColorComponents;
					fillColorSpace = brush.Color.ColorSpace;
					if (patternName == null)
					{
						GraphicsHelper.SetFillColor(stream, fillColorSpace, fillColor, 0, fillColor.Length);
					}
					else if (paintColor == null)
					{
						GraphicsHelper.SetFillPattern(stream, fillColorSpace, patternName, null, 0, 0);
					}
					else
					{
						GraphicsHelper.SetFillPattern(stream, fillColorSpace, patternName, paintColor, 0, paintColor.Length);
					}
				}
			}
		}
	}
}
