/*
 * Wraps one node dictionary and returns it through an internal property, which the node collection
 * uses to keep its /NA array in step.
 */
using Mivoza.Pdf.Core;

using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents a 3D node.
	/// </summary>
	public class Pdf3DNode       
	{
		#region Private fields

		private PdfCosDictionary _cosDictionary;

		#endregion

		#region Constructors

		internal Pdf3DNode(PdfCosDictionary cosDictionary)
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
