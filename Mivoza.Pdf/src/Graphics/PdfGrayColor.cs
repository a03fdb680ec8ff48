using System;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represnets a grayscale color in DeviceGray color space.
	/// </summary>
	public class PdfGrayColor : PdfColor
	{
		private double value;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfGrayColor"/> class.
		/// </summary>
		public PdfGrayColor()
			: base(new PdfGrayColorSpace())
		{
			this.value = 0.0f;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfGrayColor"/> class.
		/// </summary>
		/// <param name="g">Color gray level value.</param>
		public PdfGrayColor(double g)
			: this()
		{
			this.value = g;
		}

#region Object Overrides

		/// <summary>
		/// Check equality of the object and this color.
		/// </summary>
		/// <param name="obj">The System.Object to compare with the current Object.</param>
		/// <returns>true if the specified Object is equal to the current Object; otherwise, false.</returns>
		public override bool Equals(object obj)
		{
			PdfGrayColor color = obj as PdfGrayColor;
			if(color == null)
			{
				return false;
			}
			// Exact double comparison, matching the hash of the same value.
			return color.value == this.value;
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current Object.</returns>
		public override int GetHashCode()
		{
			return this.value.GetHashCode();
		}
#endregion

#region PdfColor Methods
		internal override int Encode(double[] components, int index)
		{
			// Writes one value, so the array needs at least index + 1 elements.
			components[index] = value;
			return 1;
		}
#endregion
	}
}
