using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Base of the patterns a pattern color paints with; CosPattern is the pattern object.
	/// </summary>
	public abstract class PdfPattern
	{
		protected PdfCosDictionaryContainer cosPattern;

		internal PdfCosDictionaryContainer CosPattern => cosPattern;
	}

	/// <summary>
	/// A pattern that paints a shading (pattern type 2).
	/// </summary>
	public class PdfShadingPattern : PdfPattern
	{
		public PdfShadingPattern(PdfShading shading)
		{
			cosPattern = new PdfCosDictionaryContainer();
			cosPattern[PdfNames.Type] = PdfNames.Pattern;
			cosPattern["/PatternType"] = new PdfCosNumber(2);
			cosPattern[PdfNames.Shading] = shading.CosObject;
		}
	}

	/// <summary>
	/// A tiling pattern without colors of its own (paint type 2): its cell content is painted in
	/// the color given with the pattern.
	/// </summary>
	public class PdfUncoloredTilingPattern : PdfPattern
	{
		public PdfUncoloredTilingPattern(double width, double height)
		{
			PdfCosStream cell = new PdfCosStream();
			cell.InternalStream = new PdfBlockStream();
			cell[PdfNames.Type] = PdfNames.Pattern;
			cell["/PatternType"] = new PdfCosNumber(1);
			cell["/PaintType"] = new PdfCosNumber(2);
			cell["/TilingType"] = new PdfCosNumber(1);
			cell[PdfNames.BBox] = new PdfCosArray(new double[] { 0, 0, width, height });
			cell["/XStep"] = new PdfCosNumber(width);
			cell["/YStep"] = new PdfCosNumber(height);
			cell[PdfNames.Resources] = new PdfCosDictionary();
			cosPattern = cell;
		}
	}

	/// <summary>
	/// Graphics state parameters set through a /ExtGState resource: constant stroke and fill alpha.
	/// </summary>
	public class PdfExtendedGraphicState
	{
		private PdfCosDictionaryContainer dictionary = new PdfCosDictionaryContainer();

		public PdfExtendedGraphicState()
		{
			dictionary[PdfNames.Type] = new PdfCosName("/ExtGState");
		}

		internal PdfCosDictionaryContainer CosDictionary => dictionary;

		public double StrokeAlpha
		{
			get { return dictionary.GetKeyValueAsDouble("/CA", 1); }
			set { dictionary[PdfNames.CA] = new PdfCosNumber(value); }
		}

		public double FillAlpha
		{
			get { return dictionary.GetKeyValueAsDouble("/ca", 1); }
			set { dictionary[PdfNames.ca] = new PdfCosNumber(value); }
		}
	}

	/// <summary>
	/// A transparency group (/S /Transparency).
	/// </summary>
	public class PdfTransparencyGroup : PdfGroupXObject
	{
		internal PdfTransparencyGroup(PdfCosDictionary groupXObject) : base(groupXObject)
		{
		}
	}
}

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// A path kept with its fill rule, as the graphics state's clipping path.
	/// </summary>
	internal class PdfPathVisualObject
	{
		internal PdfPathVisualObject(PdfPath path, PdfFillMode fillMode)
		{
			Path = path;
			FillMode = fillMode;
		}

		internal PdfPath Path { get; }

		internal PdfFillMode FillMode { get; }
	}
}
