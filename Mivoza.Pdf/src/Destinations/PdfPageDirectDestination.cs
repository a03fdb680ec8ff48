using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Destinations
{
	/// <summary>
	/// Represents a destination to a particular view of a page.
	/// </summary>
	public class PdfPageDirectDestination : PdfPageDestination
	{
		/// <summary>
		/// Cached page object; it is the source of truth for the getter, while element 0 of the
		/// array is kept in step by the setter.
		/// </summary>
		private PdfPage pdfPage;

		internal PdfPageDirectDestination(PdfCosArray destinationArray)
		{
			this.CosArray = destinationArray;
			this.type = PdfDestinationType.PageDestination;
		}

		/// <summary>
		/// Gets or sets page to go to.
		/// </summary>
		public PdfPage Page
		{
			get { return pdfPage; }
			set
			{
				if (pdfPage != value)
				{
					pdfPage = value;

					// A null page writes an explicit null so element 0 never keeps the old page.
					if (pdfPage == null)
						CosArray[0] = new PdfCosNull();
					else
						CosArray[0] = pdfPage.ContentStreamContainer;
				}
			}
		}
	}
}
