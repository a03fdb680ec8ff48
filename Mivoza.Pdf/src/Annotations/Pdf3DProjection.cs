/*
 * Wraps a projection dictionary handed in by the library and keeps it in a private field that has
 * no accessor.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents a 3D projection description.
	/// </summary>
	public class Pdf3DProjection
	{
		#region Private fields

		private PdfCosDictionary _cosDictionary;

		#endregion

		#region Constructors

		internal Pdf3DProjection(PdfCosDictionary cosDictionary)
		{
            _cosDictionary = cosDictionary;
		}

		#endregion
	}
}
