using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents a description of 3D stream rendering.
	/// </summary>
	public class Pdf3DRendering
	{
		#region Private fields

		private PdfCosDictionary _cosDictionary;

		#endregion

		#region Constructors

		/// <summary>
		/// Holds the rendering dictionary as given, without copying it.
		/// </summary>
		internal Pdf3DRendering(PdfCosDictionary cosDictionary)
		{
            _cosDictionary = cosDictionary;
		}

		#endregion
	}
}
