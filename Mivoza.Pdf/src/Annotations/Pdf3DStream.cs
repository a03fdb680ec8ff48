/*
 * Wraps a 3D stream dictionary. When /VA is missing or not an array, the constructor stores a new
 * empty array there, so the view collection always edits an array held in the dictionary. The /AN
 * entry is wrapped only when it is a dictionary.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents a 3D stream.
	/// </summary>
	public class Pdf3DStream
	{
		#region Private fields

		private PdfCosDictionary _cosDictionary;
		private Pdf3DAnimation _animation;
		private Pdf3DViewCollection _views;

		#endregion

		#region Constructors

		internal Pdf3DStream(PdfCosDictionary cosDictionary)
		{
			_cosDictionary = cosDictionary;

            PdfCosArray rawViews = this._cosDictionary[PdfNames.VA] as PdfCosArray;

			if (rawViews == null)
			{
				rawViews = new PdfCosArray();
                this._cosDictionary[PdfNames.VA] = rawViews;
			}

			_views = new Pdf3DViewCollection(rawViews);

            if (this._cosDictionary[PdfNames.AN] is PdfCosDictionary)
			{
                this._animation = new Pdf3DAnimation(this._cosDictionary[PdfNames.AN] as PdfCosDictionary);
			}
		}

		#endregion
	}
}
