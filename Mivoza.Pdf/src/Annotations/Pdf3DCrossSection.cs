/*
 * Wraps one cross-section dictionary and returns it through an internal property, which the
 * cross-section collection uses to keep its /SA array in step.
 */
using Mivoza.Pdf.Core;

using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents a cross-section description.
	/// </summary>
	public class Pdf3DCrossSection       
	{
		#region Private fields

		private PdfCosDictionary _cosDictionary;

		#endregion

		#region Constructors

		internal Pdf3DCrossSection(PdfCosDictionary cosDictionary)
		{
            _cosDictionary = cosDictionary;
		}

		#endregion

		#region Internal properties


        internal PdfCosDictionary CosDictionary
		{
			get
			{
				return _cosDictionary;
			}
		}

		#endregion
	}
}
