using System.Globalization;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Mutable point; matrix transforms change X and Y in place.
	/// </summary>
	public class PdfPoint
	{
		internal double rootCancel;

		internal double userDataSet;

		public double X
		{
			get
			{
				return rootCancel;
			}
			set
			{
				rootCancel = value;
			}
		}

		public double Y
		{
			get
			{
				return userDataSet;
			}
			set
			{
				userDataSet = value;
			}
		}

		public PdfPoint()
		{
			rootCancel = 0.0;
			userDataSet = 0.0;
		}

		public PdfPoint(double x, double y)
		{
			rootCancel = x;
			userDataSet = y;
		}

		/// <summary>
		/// Invariant culture with up to eight decimals, so the text does not depend on the current
		/// locale.
		/// </summary>
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "X: {0:0.########}; Y: {1:0.########}", rootCancel, userDataSet);
		}
	}
}
