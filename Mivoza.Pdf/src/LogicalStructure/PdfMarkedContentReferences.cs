using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
	/// <summary>
	/// Represents pdf structure element content.
	/// </summary>
	public class PdfMarkedContentSequenceIdentifier : IPdfStructureElementContent
	{
		private PdfCosNumber mcidNumber;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfMarkedContentSequenceIdentifier"/> class.
		/// </summary>
		/// <param name="id">Integer value.</param>
		public PdfMarkedContentSequenceIdentifier(int id)
		{
			mcidNumber = new PdfCosNumber(id);
		}

		/// <summary>
		/// Gets the Cos object of the content.
		/// </summary>
		public PdfCosObject CosContent
		{
			get
			{
				return mcidNumber;
			}
		}
	}

	/// <summary>
	/// Represents pdf structure element content.
	/// </summary>
	public class PdfMarkedContentReference : IPdfStructureElementContent
	{
		/// <summary>
		/// An MCR dictionary points to marked content by page and MCID.
		/// </summary>
		private PdfCosDictionary contentDirectory;
		private PdfPage sourcePage;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfMarkedContentReference"/> class.
		/// </summary>
		public PdfMarkedContentReference()
		{
			contentDirectory = new PdfCosDictionaryContainer();
			contentDirectory[PdfNames.Type] = PdfNames.MCR;
		}

		/// <summary>
		/// Gets the Cos object of the content.
		/// </summary>
		public PdfCosObject CosContent
		{
			get
			{
				return contentDirectory;
			}
		}

		/// <summary>
		/// Sets the source page of the marked content.
		/// </summary>
		public PdfPage Page
		{
			set
			{
				sourcePage = value;
				// Setting null stores a null Pg entry, which clears the page link.
				contentDirectory[PdfNames.Pg] = sourcePage != null ? sourcePage.CosDictionary : null;
			}
		}

		/// <summary>
		/// Sets the marked content identifier inside the source page content stream.
		/// </summary>
		public int Identifier
		{
			set
			{
				contentDirectory[PdfNames.MCID] = new PdfCosNumber(value);
			}
		}
	}
}
