/*
 * Mutable width and height pair with no range checks.
 */
namespace Mivoza.Pdf.Graphics
{
	public class PdfSize
	{
		private double width;

		private double height;

		public double Width
		{
			get
			{
				return width;
			}
			set
			{
				width = value;
			}
		}

		public double Height
		{
			get
			{
				return height;
			}
			set
			{
				height = value;
			}
		}

		public PdfSize(double width, double height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Uses the current culture with up to eight decimals: 210 by 297.5 gives [210, 297.5]
		/// where the decimal separator is a dot.
		/// </summary>
		public override string ToString()
		{
			return $"[{width:0.########}, {height:0.########}]";
		}
	}
}
