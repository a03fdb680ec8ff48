namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents a color in the DeviceCMYK color space.
	/// </summary>
	public class PdfCmykColor : PdfColor
	{
		private double c;
		private double m;
		private double y;
		private double k;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfCmykColor"/> class.
		/// </summary>
		public PdfCmykColor()
			: base(new PdfCmykColorSpace())
		{
			// With c, m and y at zero and k at one, the default color is black.
			this.k = 1.0f;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfCmykColor"/> class.
		/// </summary>
		/// <param name="c">Cyan component value.</param>
		/// <param name="m">Magenta component value.</param>
		/// <param name="y">Yellow component value.</param>
		/// <param name="k">Black component value.</param>
		public PdfCmykColor(double c, double m, double y, double k) : this()
		{
			this.c = c;
			this.m = m;
			this.y = y;
			this.k = k;
		}

		/// <summary>
		/// Gets a cyan component value of this color.
		/// </summary>
		public double C
		{
			get { return c; }
		}

		/// <summary>
		/// Gets a magenta component value of this color.
		/// </summary>
		public double M
		{
			get { return m; }
		}

		/// <summary>
		/// Gets a yellow component value of this color.
		/// </summary>
		public double Y
		{
			get { return y; }
		}

		/// <summary>
		/// Gets a black component value of this color.
		/// </summary>
		public double K
		{
			get { return k; }
		}
#region Object Overrides

		/// <summary>
		/// Check equality of the object and this color.
		/// </summary>
		/// <param name="obj">The System.Object to compare with the current Object.</param>
		/// <returns>true if the specified Object is equal to the current Object; otherwise, false.</returns>
		public override bool Equals(object obj)
		{
			PdfCmykColor color = obj as PdfCmykColor;
			if(color == null)
			{
				return false;
			}
			// Uses exact double comparison, so 0.1 + 0.2 is not equal to 0.3.
			if(color.C == this.c && color.M == this.m && color.Y == this.y && color.K == this.k)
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
			// Weights the components by 1000, 100, 10 and 1 so that different channel orders tend
			// to give different sums. For example, c = 1, k = 0 gives 1000, while c = 0, k = 1
			// gives 1.
			return ((((this.c * 1000f) + (this.m * 100f) + (this.y * 10f) + this.k))).GetHashCode();
		}
		#endregion
		#region PdfColor Methods
		/// <summary>
		/// Writes four values starting at index, so the array needs at least index + 4 elements.
		/// Returns the number of values written so callers can advance their offset.
		/// </summary>
		internal override int Encode(double[] components, int index)
		{
			components[index] = c;
			components[index + 1] = m;
			components[index + 2] = y;
			components[index + 3] = k;
			return 4;
		}
		#endregion
	}
}
