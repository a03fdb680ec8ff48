using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the DeviceCMYK color space.
	/// </summary>
	public class PdfCmykColorSpace : PdfColorSpace
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfCmykColorSpace"/> class.
		/// </summary>
		public PdfCmykColorSpace()
			: base(PdfNames.DeviceCMYK)
		{
			// The base constructor receives the DeviceCMYK name object, and this line records the
			// matching type.
			this.type = PdfColorSpaceType.Cmyk;
		}

		/// <summary>
		/// Check equality of the object and this color space.
		/// </summary>
		/// <param name="obj">The System.Object to compare with the current Object.</param>
		/// <returns>true if the specified Object is equal to the current Object; otherwise, false.</returns>
		public override bool Equals(object obj)
		{
			// Every DeviceCMYK space is equal to every other, because the space carries no
			// parameters.
			return obj is PdfCmykColorSpace;
		}

		/// <summary>
		/// Serves as a hash function for the PdfCmykColorSpace type.
		/// </summary>
		public override int GetHashCode()
		{
			return this.Name.GetHashCode();
		}

		#region PdfColorSpace Members
		/// <summary>
		/// Gets a resource name of this color space.
		/// </summary>
		internal override string Name
		{
			// This fixed resource name replaces the random "/CS_..." name made in the base
			// constructor.
			get { return "/DeviceCMYK"; }
		}

		/// <summary>
		/// Gets a number of color components in this color space.
		/// </summary>
		public override int ColorComponentCount
		{
			// Cyan, magenta, yellow and black.
			get { return 4; }
		}
		#endregion
	}
}
