using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
	/// <summary>
	/// Represents a PDF string object.
	/// </summary>
	public class PdfCosString : PdfCosObject
	{
		#region Private fields

		private string _value;
		private byte[] _binaryValue;

		#endregion

		#region Internal constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfCosString"/> class.
		/// </summary>
		public PdfCosString()
		{
			_objectType = PdfCosObjectType.String;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfCosString"/> class.
		/// </summary>
		/// <param name="value">The value.</param>
		public PdfCosString(string value)
			: this()
		{
			_value = value;
		}

		internal PdfCosString(byte[] value)
			: this()
		{
			_binaryValue = value;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		/// <value>The value.</value>
		public string Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
				// Setting text discards the binary value, so the new text is what gets saved.
				_binaryValue = null;
			}
		}

		/// <summary>
		/// Gets or sets the binary value.
		/// </summary>
		/// <value>The binary value.</value>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public byte[] BinaryValue
		{
			get
			{
				return _binaryValue;
			}
			internal set
			{
				_binaryValue = value;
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
            // Binary value wins over text when both exist.
            byte[] stringBytes = StringHelper.EncodeTextString(_value);

			if (_binaryValue != null)
			{
				stringBytes = _binaryValue;
			}

			if (stringBytes != null)
			{
				// Bytes are transformed with the object number before escaping.
				stringBytes = saveContext.SecurityHandler.Encrypt(stringBytes, (int)objectNumber, 0);
			}

			// A null value is written as empty parentheses, "()".
			WriteLiteralString(saveContext.OutputStream, stringBytes);
		}

		/// <summary>
		/// Writes a literal string in parentheses; newline, return, tab, backspace, form feed,
		/// backslash and both parentheses are escaped, e.g. a(b becomes (a\(b).
		/// </summary>
		internal void WriteLiteralString(Stream stream, byte[] value)
		{
			stream.WriteByte((byte)'(');
			if (value != null)
			{
				for (int i = 0; i < value.Length; i++)
				{
					if (value[i] == (byte)'\n')
					{
						stream.WriteByte((byte)'\\');
						stream.WriteByte((byte)'n');
					}
					else if (value[i] == (byte)'\r')
					{
						stream.WriteByte((byte)'\\');
						stream.WriteByte((byte)'r');
					}
					else if (value[i] == (byte)'\t')
					{
						stream.WriteByte((byte)'\\');
						stream.WriteByte((byte)'t');
					}
					else if (value[i] == (byte)'\b')
					{
						stream.WriteByte((byte)'\\');
						stream.WriteByte((byte)'b');
					}
					else if (value[i] == (byte)'\f')
					{
						stream.WriteByte((byte)'\\');
						stream.WriteByte((byte)'f');
					}
					else if (value[i] == (byte)'\\')
					{
						stream.WriteByte((byte)'\\');
						stream.WriteByte((byte)'\\');
					}
					else if (value[i] == (byte)'(')
					{
						stream.WriteByte((byte)'\\');
						stream.WriteByte((byte)'(');
					}
					else if (value[i] == (byte)')')
					{
						stream.WriteByte((byte)'\\');
						stream.WriteByte((byte)')');
					}
					else
					{
						stream.WriteByte(value[i]);
					}
				}
			}
			stream.WriteByte((byte)')');
		}

		internal override PdfCosObject DeepCopy()
		{
			// The copy keeps both the text value and the binary value.
			PdfCosString copy = new PdfCosString(_value);
			copy._binaryValue = _binaryValue == null ? null : (byte[])_binaryValue.Clone();
			return copy;
		}

		#endregion
	}
}
