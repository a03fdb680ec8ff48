namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Specifies a type of markup.
	/// </summary>
	public enum PdfTextMarkupAnnotationType
	{
		/// <summary>
		/// Text highlighted.
		/// </summary>
		Highlight = 0,
		/// <summary>
		/// Text underline.
		/// </summary>
		Underline = 1,
		/// <summary>
		/// Squiggly text underline.
		/// </summary>
		Squiggly = 2,
		/// <summary>
		/// Strikeout line for text.
		/// </summary>
		StrikeOut = 3,
	}
}
