using System;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents a color in the pattern color space.
	/// </summary>
	public class PdfPatternColor : PdfColor
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfPatternColor"/> class.
		/// </summary>
		/// <param name="colorSpace">Pattern color space.</param>
		public PdfPatternColor(PdfPatternColorSpace colorSpace)
			:base(colorSpace)
		{
		}

#region Object Overrides

		/// <summary>
		/// Check equality of the object and this color.
		/// </summary>
		/// <param name="obj">The System.Object to compare with the current Object.</param>
		/// <returns>true if the specified Object is equal to the current Object; otherwise, false.</returns>
		public override bool Equals(object obj)
		{
			PdfPatternColor color = obj as PdfPatternColor;
			if(color == null)
			{
				return false;
			}
			// Compares color space references, so two pattern colors are equal only when they
			// share one space instance.
			if(base.ColorSpace != color.ColorSpace)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current Object.</returns>
		public override int GetHashCode()
		{
			return base.ColorSpace.GetHashCode();
		}
#endregion

#region PdfColor Methods
		internal override int Encode(double[] components, int index)
		{
			// Writes nothing and reports zero components. ColorComponents still gives a
			// one-element array of zero, because the space's count is 1.
			return 0;
		}
#endregion
	}
}
