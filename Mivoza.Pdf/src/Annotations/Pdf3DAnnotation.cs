/*
 * Builds the 3D form of an annotation from its annotation dictionary. After the base constructor
 * runs, it wraps the /3DD entry as a stream and the /3DA entry as an activation, but only when
 * each entry is a dictionary, leaving that field null otherwise. It then sets the annotation type
 * to 3D.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents a PDF 3D annotation.
	/// </summary>
	public class Pdf3DAnnotation : PdfAnnotation
	{
		#region Private fields

		private Pdf3DStream _3DStream;
		private Pdf3DActivation _3DActivation;

		#endregion

		#region Constructor

		internal Pdf3DAnnotation(PdfCosDictionary cosDictionary)
			: base(cosDictionary)
		{
            if (this.AnnotationDictionary[PdfNames._3DD] is PdfCosDictionary)
			{
                this._3DStream = new Pdf3DStream(this.AnnotationDictionary[PdfNames._3DD] as PdfCosDictionary);
			}

            if (this.AnnotationDictionary[PdfNames._3DA] is PdfCosDictionary)
			{
                this._3DActivation = new Pdf3DActivation(this.AnnotationDictionary[PdfNames._3DA] as PdfCosDictionary);
			}

			annotationType = PdfAnnotationType._3D;
		}

		#endregion
	}
}
