using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents a 3D activation description.
	/// </summary>
	public class Pdf3DActivation : Pdf3DEntity
	{
		/// <summary>
		/// Wraps the activation dictionary through the shared entity base.
		/// </summary>
		internal Pdf3DActivation(PdfCosDictionary cosDictionary)
            : base(cosDictionary)
		{
		}
	}
}
