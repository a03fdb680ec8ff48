/*
 * Rectangle stored as a four-element COS array [llx, lly, urx, ury]. Reading a coordinate reads
 * the array, and setting one replaces the array entry. The constructors normalize the corners so
 * the lower-left values are the smaller ones, which keeps Width and Height non-negative. The
 * internal setters write values without renormalizing.
 */
using System.Globalization;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	public class PdfStandardRectangle
	{
		private PdfCosArray coordinates;

		internal PdfCosArray CosArray
		{
			get
			{
				return coordinates;
			}
			set
			{
				coordinates = value;
			}
		}

		public double LLX
		{
			get
			{
				return coordinates.GetElementAsNumber(0);
			}
			internal set
			{
				coordinates[0] = new PdfCosNumber(value);
			}
		}

		public double LLY
		{
			get
			{
				return coordinates.GetElementAsNumber(1);
			}
			internal set
			{
				coordinates[1] = new PdfCosNumber(value);
			}
		}

		public PdfPoint LL => new PdfPoint(coordinates.GetElementAsNumber(0), coordinates.GetElementAsNumber(1));

		public double URX
		{
			get
			{
				return coordinates.GetElementAsNumber(2);
			}
			internal set
			{
				coordinates[2] = new PdfCosNumber(value);
			}
		}

		public double URY
		{
			get
			{
				return coordinates.GetElementAsNumber(3);
			}
			internal set
			{
				coordinates[3] = new PdfCosNumber(value);
			}
		}

		public PdfPoint UR => new PdfPoint(coordinates.GetElementAsNumber(2), coordinates.GetElementAsNumber(3));

		public double Width => URX - LLX;

		public double Height => URY - LLY;

		public PdfStandardRectangle()
		{
			coordinates = new PdfCosArray(new double[4]);
		}

		/// <summary>
		/// Corners may be given in any order: (10, 50, 0, 20) is stored as [0, 20, 10, 50].
		/// </summary>
		public PdfStandardRectangle(double llx, double lly, double urx, double ury)
			: this(new double[4]
			{
				llx,
				lly,
				urx,
				ury
			})
		{
		}

		/// <summary>
		/// Swaps entries inside the given array itself. The caller's array is normalized and then
		/// kept as the backing store rather than copied.
		/// </summary>
		internal PdfStandardRectangle(PdfCosArray array)
		{
			double[] numbers = array.ToDoubleArray();
			if (numbers[0] > numbers[2])
			{
				PdfCosObject temp = array[0];
				array[0] = array[2];
				array[2] = temp;
			}
			if (numbers[1] > numbers[3])
			{
				PdfCosObject temp2 = array[1];
				array[1] = array[3];
				array[3] = temp2;
			}
			coordinates = array;
		}

		/// <summary>
		/// Swaps within the caller's values array before wrapping it.
		/// </summary>
		internal PdfStandardRectangle(double[] values)
		{
			if (values[0] > values[2])
			{
				double temp = values[0];
				values[0] = values[2];
				values[2] = temp;
			}
			if (values[1] > values[3])
			{
				double temp2 = values[1];
				values[1] = values[3];
				values[3] = temp2;
			}
			coordinates = new PdfCosArray(values);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "[LLX:{0:0.######} LLY:{1:0.######} URX:{2:0.######} URY:{3:0.######} W:{4:0.######} H:{5:0.######} ]", LLX, LLY, URX, URY, Width, Height);
		}

		/// <summary>
		/// Edges count as inside, and the test relies on the corners being normalized.
		/// </summary>
		public bool IsPointInRectangle(double x, double y)
		{
			if (x >= LLX && x <= URX && y >= LLY)
			{
				return y <= URY;
			}
			return false;
		}

		internal double[] ToArray()
		{
			return coordinates.ToDoubleArray();
		}

		/// <summary>
		/// True when there is no backing array or all four coordinates are zero, as after the
		/// parameterless constructor.
		/// </summary>
		internal bool IsEmpty
		{
			get
			{
				if (coordinates != null)
				{
					return LLX == 0.0 && LLY == 0.0 && URX == 0.0 && URY == 0.0;
				}
				return true;
			}
		}
	}
}
