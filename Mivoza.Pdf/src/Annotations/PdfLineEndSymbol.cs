namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Specifies one of the line ending styles.
	/// </summary>
	public enum PdfLineEndSymbol
	{
		/// <summary>
		/// A circle, filled with the interior color or transparent if none is specified.
		/// </summary>
		Circle = 0,

		/// <summary>
		/// An opened arrow.
		/// </summary>
		OpenArrow = 1,

		/// <summary>
		/// A closed arrow, filled with the interior color or transparent if none is specified.
		/// </summary>
		ClosedArrow = 2,

		/// <summary>
		/// No line ending.
		/// </summary>
		None = 3,
	}
}
