using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents a collection of names of the components in a DeviceN color space.
	/// </summary>
	public class PdfDeviceNColorantNameCollection : Collection<string>
	{
		private PdfCosArray _cosArray;

		internal PdfDeviceNColorantNameCollection(PdfCosArray cosArray)
		{
			this._cosArray = cosArray;
			int colorantIndex = 0;
			// Elements that are not names are skipped, so the collection can hold fewer items than
			// the array has elements.
			for(int i = 0; i < cosArray.Length; ++i)
			{
				PdfCosName name = cosArray.GetElement(i) as PdfCosName;
				if(name != null)
				{
					// Strips the leading "/" and decodes escape sequences in the name.
					string colorantName = NetStandard.SyntaxHelper.UnescapeName(name.Value.Substring(1));
					// This calls base.InsertItem directly because the override would insert the
					// name into the COS array a second time.
					base.InsertItem(colorantIndex, colorantName);
					++colorantIndex;
				}
			}
		}

		/// <summary>
		/// Inserts an element into the collection at the specified index. 
		/// </summary>
		/// <param name="index">The zero-based index at which item should be inserted.</param>
		/// <param name="newItem">The object to insert. The value can be null for reference types.</param>
		protected override void InsertItem(int index, string newItem)
		{
			base.InsertItem(index, newItem);
			// Items and array entries must stay at the same positions, so the array is updated at
			// the same index. The name is re-encoded and prefixed with "/".
			_cosArray.Insert(index, new PdfCosName("/" + NetStandard.SyntaxHelper.EscapeName(newItem)));
		}

		/// <summary>
		/// Replaces the element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to replace.</param>
		/// <param name="newItem">The new value for the element at the specified index. The value can be null for reference types.</param>
		protected override void SetItem(int index, string newItem)
		{
			base.SetItem(index, newItem);
			_cosArray[index] = new PdfCosName("/" + NetStandard.SyntaxHelper.EscapeName(newItem));
		}

		/// <summary>
		/// Removes the element at the specified index of the collection.
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			_cosArray.RemoveAt(index);
		}

		/// <summary>
		/// Removes all elements from the collection.
		/// </summary>
		protected override void ClearItems()
		{
			base.ClearItems();
			_cosArray.Clear();
		}
	}
}
