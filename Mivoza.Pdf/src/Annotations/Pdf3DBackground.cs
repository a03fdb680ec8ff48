using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents a 3D stream background description.
	/// </summary>
	public class Pdf3DBackground
	{
		#region Private fields

		private PdfCosDictionary _cosDictionary;

		#endregion

		#region Constructors

		/// <summary>
		/// Holds the background dictionary as given, without copying it.
		/// </summary>
		internal Pdf3DBackground(PdfCosDictionary cosDictionary)
		{
            _cosDictionary = cosDictionary;
		}

		#endregion
	}
}
