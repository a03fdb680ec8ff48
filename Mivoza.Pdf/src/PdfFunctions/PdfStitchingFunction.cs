using System;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.PdfFunctions
{
	/// <summary>
	///  Represents the PDF stitching function.
	/// </summary>
	public class PdfStitchingFunction : PdfFunction
	{
		/// <summary>
		///  Holds array of 1-input functions that make up the stitching function.
		/// </summary>
		protected PdfFunctionCollection functions;

		internal PdfStitchingFunction(PdfCosDictionary dictionary) : base(dictionary)
		{
			// Loading a dictionary without a Functions array adds an empty one, so Functions is
			// never null but the dictionary changes.
			PdfCosArray functionsArray = CosDictionary[PdfNames.Functions] as PdfCosArray;
			if(functionsArray == null)
			{
				functionsArray = new PdfCosArray();
                CosDictionary[PdfNames.Functions] = functionsArray;
			}

			functions = new PdfFunctionCollection(functionsArray);
		}

		/// <summary>
		///  Initializes a new instance of the <see cref="T:Mivoza.Pdf.PdfFunctions.PdfStitchingFunction"/> class.
		/// </summary>
		public PdfStitchingFunction()
		{
			// Built from scratch with type 3 and an empty function array; Domain, Bounds and
			// Encode are left for the caller.
			PdfCosArray functionsArray = new PdfCosArray();
            CosDictionary[PdfNames.Functions] = functionsArray;
			functions = new PdfFunctionCollection(functionsArray);
            CosDictionary[PdfNames.FunctionType] = new PdfCosNumber(3.0);
		}

		/// <summary>
		///  Gets array of 1-input functions that make up the stitching function.
		/// </summary>
		public PdfFunctionCollection Functions
		{
			get
			{
				return functions;
			}
		}

		/// <summary>
		///  Sets array of numbers that, in combination with Domain, define the intervals to which each function from the Functions array applies.
		/// </summary>
		public double[] Bounds
		{
            set
			{
				// Only null is rejected; the length is not checked against the function count.
				if(value == null)
				{
					throw new ArgumentNullException("Bounds");
				}
                
                CosDictionary[PdfNames.Bounds] = new PdfCosArray(value);
			}
		}

		/// <summary>
		/// Sets array of 2 x k numbers that, taken in pairs, map each subset of the domain defined by Bounds, into the domain of the corresponding function.
		/// </summary>
		public double[] Encode
		{
            // Only null is rejected; the pair count is not checked against the function count.
            set
			{
				if(value == null)
				{
					throw new ArgumentNullException("Encode");
				}

				CosDictionary[PdfNames.Encode] = new PdfCosArray(value);
			}
		}
	}
}
