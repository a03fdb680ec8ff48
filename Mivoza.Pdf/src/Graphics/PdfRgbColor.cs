namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents a color in the DeviceRGB color space.
	/// </summary>
	public class PdfRgbColor : PdfColor
	{
		private byte r;
		private byte g;
		private byte b;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfRgbColor"/> class.
		/// </summary>
		public PdfRgbColor()
			: base(new PdfRgbColorSpace())
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfRgbColor"/> class.
		/// </summary>
		/// <param name="r">Red component value.</param>
		/// <param name="g">Green component value.</param>
		/// <param name="b">Blue component value.</param>
		public PdfRgbColor(byte r, byte g, byte b) : this()
		{
			this.r = r;
			this.g = g;
			this.b = b;
		}

		/// <summary>
		/// Retrieves a new RgbColor with the value of Black.
		/// </summary>
		public static PdfRgbColor Black { get { return (new PdfRgbColor(0x00, 0x00, 0x00)); } }

		/// <summary>
		/// Gets a red component value of this color.
		/// </summary>
		public byte R
		{
			get { return r; }
		}

		/// <summary>
		/// Gets a green component value of this color.
		/// </summary>
		public byte G
		{
			get { return g; }
		}

		/// <summary>
		/// Gets a blue component value of this color.
		/// </summary>
		public byte B
		{
			get { return b; }
		}

#region Object Overrides

		/// <summary>
		/// Check equality of the object and this color.
		/// </summary>
		/// <param name="obj">The System.Object to compare with the current Object.</param>
		/// <returns>true if the specified Object is equal to the current Object; otherwise, false.</returns>
		public override bool Equals(object obj)
		{
			PdfRgbColor color = obj as PdfRgbColor;
			if(color == null)
			{
				return false;
			}
			if(color.R == this.r && color.G == this.g && color.B == this.b)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current Object.</returns>
		public override int GetHashCode()
		{
			return ((r << (16 + g) << (8 + b))).GetHashCode();
		}
#endregion
#region PdfColor Methods
		internal override int Encode(double[] components, int index)
		{
			// Scales bytes to 0..1. For example, 255 gives 1.0 and 128 gives about 0.502.
			components[index] = r / 255.0f;
			components[index + 1] = g / 255.0f;
			components[index + 2] = b / 255.0f;
			// Three values are written, so the array needs at least index + 3 elements.
			return 3;
		}
#endregion
	}
}
