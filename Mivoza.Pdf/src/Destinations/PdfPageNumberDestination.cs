using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Destinations
{
	/// <summary>
	/// Represents a destination to a particular view of a page by page number.
	/// </summary>
	public class PdfPageNumberDestination : PdfPageDestination
	{
		internal PdfPageNumberDestination(PdfCosArray destinationArray)
		{
			this.CosArray = destinationArray;
			this.type = PdfDestinationType.PageNumberDestination;
		}

		/// <summary>
		/// Gets or sets page number to go to. Index counted from zero.
		/// </summary>
		public int PageNumber
		{
			get { return (int)(CosArray[0] as PdfCosNumber).Value; }
			set
			{
				// Rejected before touching the array, so a negative value leaves the stored target
				// unchanged.
				if (value < 0)
					throw new ArgumentOutOfRangeException("PageNumber", "PageNumber cannot be less than 0.");

				// Element 0 may hold a non-number; it is replaced by a new number so the getter
				// can read it back.
				PdfCosNumber number = CosArray[0] as PdfCosNumber;

				if (number == null)
				{
					number = new PdfCosNumber();
					CosArray[0] = number;
				}

				number.Value = value;
			}
		}
	}
}
