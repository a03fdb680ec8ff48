using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.PdfFunctions
{
	/// <summary>
	///  Represents the PDF sample function.
	/// </summary>
	public class PdfSampleFunction : PdfFunction
	{
		/// <summary>
		/// Adds no parsing; the dictionary is kept by the base class as given.
		/// </summary>
		internal PdfSampleFunction(PdfCosDictionary dictionary) : base(dictionary)
		{
		}
	}
}
