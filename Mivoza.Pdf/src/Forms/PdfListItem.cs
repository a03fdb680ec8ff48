using System;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Item of a list or combo box field.
	/// </summary>
	public class PdfListItem
	{
		#region private and internal fields

		string text;
		string value;

		#endregion

		#region public constructors

		/// <summary>
		/// Initializes list item object.
		/// </summary>
		/// <param name="name">The localized value to be shown in field UI.</param>
		/// <param name="value">The value of field if this item will be selected. The localizes names or values are not required.</param>
		public PdfListItem(string name, string value)
		{
			// The export value is required; a null display name becomes the empty string.
			if (value == null)
				throw new ArgumentNullException("Value cannot be null.");

			this.text = name == null ? "" : name;
			this.value = value;
		}
		#endregion

		#region public Properties
		/// <summary>
		/// Gets name of list item.
		/// </summary>
		public String Name
		{
			get
			{
				return text;
			}
		}
		/// <summary>
		/// Gets list item value.
		/// </summary>
		public String Value
		{
			get
			{
				return value;
			}
		}
		#endregion


	}
}
