using System;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Defines a color.
	/// </summary>
	public abstract class PdfColor
	{
		private PdfColorSpace _colorSpace;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfColor"/> class.
		/// </summary>
		/// <param name="colorSpace">Color color space.</param>
		public PdfColor(PdfColorSpace colorSpace)
		{
			// A color without a space could not size its component array, so null is rejected
			// here.
			if(colorSpace == null)
			{
				throw new ArgumentNullException("colorSpace", "colorSpace cannot be null.");
			}
			_colorSpace = colorSpace;
		}

		/// <summary>
		/// Gets the color space in which this color is defined.
		/// </summary>
		public PdfColorSpace ColorSpace
		{
			get { return _colorSpace; }
		}

		#region Internal properties
		internal double[] ColorComponents
		{
			get
			{
				// The array is sized from the space's component count, not from what Encode
				// returns. For an RGB color this gives a new three-element array on each call.
				double[] info = new double[this._colorSpace.ColorComponentCount];
				int length = Encode(info, 0);
				return info;
			}
		}
		#endregion

		#region Object Overrides

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current Object.</returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
#endregion

#region Internal Methods
		internal abstract int Encode(double[] components, int index);

		/// <summary>
		/// Always returns false and leaves components unchanged.
		/// </summary>
		internal bool GetRGB(double[] components)
		{
			return false;
		}
#endregion
	}
}
