/*
 * Wraps a lighting scheme dictionary handed in by the library and keeps it in a private field that
 * has no accessor.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents a 3D lighting scheme description.
	/// </summary>
	public class Pdf3DLightingScheme
	{
		#region Private fields

		private PdfCosDictionary _cosDictionary;

		#endregion

		#region Constructors

		internal Pdf3DLightingScheme(PdfCosDictionary cosDictionary)
		{
            _cosDictionary = cosDictionary;
		}

		#endregion
	}
}
