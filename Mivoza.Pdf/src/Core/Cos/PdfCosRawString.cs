/*
 * Holds text that Save passes to TokenWriter.WriteText as is, without the parentheses, escaping or
 * encryption step that PdfCosString applies, while still reporting the String object type.
 */
using System;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
	internal class PdfCosRawString : PdfCosObject
	{
		#region Private fields

		private string _value;

		#endregion

		#region Internal constructors

		internal PdfCosRawString()
		{
			_objectType = PdfCosObjectType.String;
		}

		internal PdfCosRawString(string value)
			: this()
		{
			Value = value;
		}

		#endregion

		#region Public properties

		internal string Value
		{
			get
			{
				return _value;
			}

			set
			{
				// Null and empty text are both rejected, so the value constructor never leaves an
				// empty value; the parameterless one leaves it null.
				if (value == null || value.Length == 0)
				{
					throw new ArgumentNullException("Value property cannot be null or empty.");
				}
				_value = value;
			}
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
			return _value;
		}

		#endregion

		#region PdfCosObject overrides

		internal override void Save(SaveContext saveContext, long objectNumber)
		{
			TokenWriter.WriteText(saveContext.OutputStream, ToString());
		}
		#endregion
	}
}
