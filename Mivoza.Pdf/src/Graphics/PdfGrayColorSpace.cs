using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the DeviceGray color space.
	/// </summary>
	public class PdfGrayColorSpace : PdfColorSpace
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfGrayColorSpace"/> class.
		/// </summary>
		public PdfGrayColorSpace()
			: base(PdfNames.DeviceGray)
		{
			this.type = PdfColorSpaceType.Gray;
		}

		/// <summary>
		/// Check equality of the object and this color space.
		/// </summary>
		/// <param name="obj">The System.Object to compare with the current Object.</param>
		/// <returns>true if the specified Object is equal to the current Object; otherwise, false.</returns>
		public override bool Equals(object obj)
		{
			// Equal to any other DeviceGray instance, regardless of instance.
			return obj is PdfGrayColorSpace;
		}

		/// <summary>
		/// Serves as a hash function for the PdfGrayColorSpace type.
		/// </summary>
		public override int GetHashCode()
		{
			return this.Name.GetHashCode();
		}

		#region PdfColorSpace
		/// <summary>
		/// Gets a resource name of this color space.
		/// </summary>
		internal override string Name
		{
			// This fixed name replaces the random base name.
			get { return "/DeviceGray"; }
		}

		/// <summary>
		/// Gets a number of color components in this color space.
		/// </summary>
		public override int ColorComponentCount
		{
			get { return 1; }
		}
		#endregion
	}
}
