/*
 * Wraps an animation dictionary handed in by the library and keeps it in a private field that has
 * no accessor.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents a description of animation.
	/// </summary>
	public class Pdf3DAnimation
	{
		#region Private fields

		private PdfCosDictionary _cosDictionary;

		#endregion

		#region Constructors

		internal Pdf3DAnimation(PdfCosDictionary cosDictionary)
		{
            _cosDictionary = cosDictionary;
		}

		#endregion
	}
}
