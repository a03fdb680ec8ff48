namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Values of /Subtype key of annotation dictionary.
	/// </summary>
	public enum PdfAnnotationType
	{
		/// <summary>
		/// The subtype is unknown.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// Text annotations shall represent a note attached to a point on the page.
		/// </summary>
		Text = 1,
		/// <summary>
		/// Free text annotations shall display text directly on the page.
		/// </summary>
		FreeText = 2,
		/// <summary>
		/// Rubber stamp annotations shall be used to display messages such as “Accepted”, “Confidential”, “Draft”, or “Final”.
		/// </summary>
		RubberStamp = 3,
		/// <summary>
		/// File attachment annotations shall contain a reference to a file, which can be embedded in the PDF file.
		/// </summary>
		FileAttachment = 4,
		/// <summary>
		/// Square annotations shall display a rectangle on the page.
		/// </summary>
		Square = 5,
		/// <summary>
		/// Circle annotations shall display an ellipse on the page.
		/// </summary>
		Circle = 6,
		/// <summary>
		/// Line annotations shall display a single straight line on the page.
		/// </summary>
		Line = 7,
		/// <summary>
		/// Link annotations shall represent either a hypertext link to a destination elsewhere in the document.
		/// </summary>
		Link = 8,
		/// <summary>
		/// Ink annotations shall display a freehand "scribble" composed of one or more disjoint paths.
		/// </summary>
		Ink = 9,
		/// <summary>
		/// Text markup annotations shall appear as highlights, underlines, strikeouts.
		/// </summary>
		TextMarkup = 10,
		/// <summary>
		/// Widget annotations shall represent the appearance of fields in an interactive form.
		/// </summary>
		Widget = 11,
		/// <summary>
		/// Annotations that shall enable the display of interactive 3D artwork, such as U3D or PRC content, in PDF.
		/// </summary>
		_3D = 12,
		/// <summary>
		/// Screen annotations shall specify a region of a page upon which media clips may be played.
		/// </summary>
		Screen = 13,
		/// <summary>
		/// Media annotation that provides a way to include interactivity and multimedia content.
		/// </summary>
		RichMedia = 14,
		/// <summary>
		/// The Polyline annotation shall display a free-form shape on the page.
		/// </summary>
		Polyline = 15,
		/// <summary>
		/// The Polygon annotation shall display a closed, free-form shape on the page.
		/// </summary>
		Polygon = 16,
		/// <summary>
		/// A sound annotation shall represent sound recorded from the computer’s microphone or imported from a file.
		/// </summary>
		Sound = 17,
		/// <summary>
		/// A redaction annotation, which shall identify content that is intended to be removed from the document.
		/// </summary>
		Redaction = 18
	}
}
