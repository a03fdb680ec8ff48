using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core.Xml;

namespace Mivoza.Pdf.Graphics.Svg
{
	/// <summary>
	/// The SVG source of the drawing and the state its rendering uses.
	/// </summary>
	public partial class PdfSvgDrawing
	{
		/// <summary>The parsed SVG document.</summary>
		private XmlDocument svgDocument;

		/// <summary>Attribute and element names.</summary>
		private XmlNameCache names = new XmlNameCache();

		/// <summary>The drawing has been rendered into the form.</summary>
		private bool isRendered;

		/// <summary>Nodes whose graphics state was saved and must be restored.</summary>
		private Dictionary<XmlNode, bool> savedStateNodes = new Dictionary<XmlNode, bool>();

		/// <summary>Folder that relative image references are resolved against.</summary>
		private string imageFolder;

		/// <summary>Fonts for text: regular, bold, italic, bold italic.</summary>
		private PdfFont regularFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 12);
		private PdfFont boldFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 12);
		private PdfFont italicFont = new PdfStandardFont(PdfStandardFontFace.HelveticaItalic, 12);
		private PdfFont boldItalicFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBoldItalic, 12);

		/// <summary>
		/// Reads an SVG drawing from a stream; it is rendered into the form by RenderSvgDrawing.
		/// </summary>
		public PdfSvgDrawing(Stream stream) : base(1, 1)
		{
			svgDocument = new XmlDocument();
			svgDocument.Load(stream);
			imageFolder = string.Empty;
		}

		/// <summary>
		/// Reads an SVG drawing from a file; relative image references are taken from its folder.
		/// </summary>
		public PdfSvgDrawing(string fileName) : base(1, 1)
		{
			svgDocument = new XmlDocument();
			using (FileStream stream = File.OpenRead(fileName))
			{
				svgDocument.Load(stream);
			}
			imageFolder = Path.GetDirectoryName(Path.GetFullPath(fileName));
		}
	}
}
