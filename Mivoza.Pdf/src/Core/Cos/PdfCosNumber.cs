using System;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
	/// <summary>
	/// Represents a PDF number object.
	/// </summary>
	public class PdfCosNumber : PdfCosObject
	{
		#region Private fields

		/// <summary>
		/// Stored as a double, so integers and reals share one representation.
		/// </summary>
		private double _value;

		#endregion

		#region Internal constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfCosNumber"/> class.
		/// </summary>
		public PdfCosNumber()
		{
			// Type tag is fixed here, so the value constructor gets it too.
			_objectType = PdfCosObjectType.Number;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfCosNumber"/> class.
		/// </summary>
		/// <param name="value">The value.</param>
		public PdfCosNumber(double value)
			: this()
		{
			_value = value;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		/// <value>The value.</value>
		public double Value
		{
			get { return _value; }
			set { _value = value; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Returns a String that represents the current Object.
		/// </summary>
		/// <returns>
		/// A String that represents the current Object.
		/// </returns>
		public override string ToString()
		{
			// Formats with the invariant culture so the decimal separator is always a dot, and
			// keeps at most nine fractional digits without trailing zeros, e.g. 2.5 gives "2.5"
			// and 3.0 gives "3".
			return _value.ToString("0.#########", System.Globalization.CultureInfo.InvariantCulture);
		}

		#endregion

		#region PdfCosObject overrides

		internal override void Save(SaveContext saveContext, long objectNumber)
		{
			TokenWriter.WriteNumbers(saveContext.OutputStream, new double[] { _value });
		}

		/// <summary>
		/// Returns a new number with the same value, so changing the copy leaves this instance
		/// unchanged.
		/// </summary>
		internal override PdfCosObject DeepCopy()
		{
			return new PdfCosNumber(_value);
		}

		#endregion

		#region Object overrides

		/// <summary>
		/// Determines whether the specified Object is equal to the current Object.
		/// </summary>
		/// <param name="obj">The Object to compare with the current Object.</param>
		/// <returns>
		/// <c>true</c> if the specified Object is equal to the current Object; otherwise, <c>false</c>.
		/// </returns>
		public override bool Equals(object obj)
		{
			PdfCosNumber objTyped = obj as PdfCosNumber;
			if (objTyped == null)
			{
				return false;
			}
			// Compares the doubles exactly; values that differ only by rounding are not equal.
			return _value == objTyped.Value;
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="T:System.Object"/>.
		/// </returns>
		public override int GetHashCode()
		{
			// Hashes the double so that numbers that compare equal give the same hash code.
			return _value.GetHashCode();
		}

		#endregion
	}
}
