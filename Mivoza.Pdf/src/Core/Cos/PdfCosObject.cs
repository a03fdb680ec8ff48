using System;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
	/// <summary>
	/// Represents a base class for PDF COS (Carousel Object System) objects.
	/// </summary>
	public abstract class PdfCosObject
	{

		#region Internal fields

		internal PdfCosObjectType _objectType;

		/// <summary>
		/// Object header bytes written after the object number; the number and its separator come
		/// from the writer first.
		/// </summary>
		static internal readonly byte[] ObjectHeader = System.Text.Encoding.UTF8.GetBytes("0 obj\n");
		static internal readonly int ObjectHeaderLength = ObjectHeader.Length;
		/// <summary>
		/// Footer closing every written object; the leading newline ends the object body.
		/// </summary>
		static internal readonly byte[] ObjectFooter = System.Text.Encoding.UTF8.GetBytes("\nendobj\r\n");
		static internal readonly int ObjectFooterLength = ObjectFooter.Length;
		/// <summary>
		/// Marker placed between a stream's dictionary and its raw data.
		/// </summary>
		static internal readonly byte[] StreamHeader = System.Text.Encoding.UTF8.GetBytes("\nstream\n");
		static internal readonly int StreamHeaderLength = StreamHeader.Length;
		static internal readonly byte[] StreamFooter = System.Text.Encoding.UTF8.GetBytes("\nendstream");
		static internal readonly int StreamFooterLength = StreamFooter.Length;

		#endregion

		#region Public constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfCosObject"/> class.
		/// </summary>
		public PdfCosObject()
		{
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the type of the object.
		/// </summary>
		/// <value>The type of the object.</value>
		public PdfCosObjectType Type
		{
			get { return _objectType; }
		}

		#endregion

		#region Internal methods

		internal virtual void Save(SaveContext saveContext, long objectNumber)
		{
		}

		/// <summary>
		/// Base behaviour returns the same instance; subclasses that hold a value return an
		/// independent copy.
		/// </summary>
		internal virtual PdfCosObject DeepCopy()
		{
			return this;
		}

		#endregion
	}
}
