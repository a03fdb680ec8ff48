using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the DeviceRGB color space.
	/// </summary>
	public class PdfRgbColorSpace : PdfColorSpace
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfRgbColorSpace"/> class.
		/// </summary>
		public PdfRgbColorSpace()
			: base(PdfNames.DeviceRGB)
		{
			this.type = PdfColorSpaceType.Rgb;
		}

		/// <summary>
		/// Check equality of the object and this color space.
		/// </summary>
		/// <param name="obj">The System.Object to compare with the current Object.</param>
		/// <returns>true if the specified Object is equal to the current Object; otherwise, false.</returns>
		public override bool Equals(object obj)
		{
			// Equal to any other DeviceRGB instance.
			return obj is PdfRgbColorSpace;
		}

		/// <summary>
		/// Serves as a hash function for the PdfRgbColorSpace type.
		/// </summary>
		public override int GetHashCode()
		{
			return this.Name.GetHashCode();
		}

		#region PdfColorSpace members
		/// <summary>
		/// Gets a resource name of this color space.
		/// </summary>
		internal override string Name
		{
			// This fixed name replaces the random base name.
			get { return "/DeviceRGB"; }
		}

		/// <summary>
		/// Gets a number of color components in this color space.
		/// </summary>
		public override int ColorComponentCount
		{
			get { return 3; }
		}
		#endregion
	}
}
