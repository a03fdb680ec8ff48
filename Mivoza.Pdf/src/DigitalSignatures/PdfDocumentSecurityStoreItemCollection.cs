using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.DigitalSignatures
{
	/// <summary>
	/// This class represent collection of document security store cos items. 
	/// </summary>
	public class PdfDocumentSecurityStoreItemCollection : Collection<PdfDocumentSecurityStoreItem>
	{
		/// <summary>
		/// Mirrors the item list; every change made through the collection is applied to this array
		/// at the same index.
		/// </summary>
		private PdfCosArray cosArray;

		/// <summary>
		/// Creates an instance of PdfDocumentSecurityStoreItemCollection class.
		/// </summary>
		/// <param name="cosArray">The cos items array.</param>
		internal PdfDocumentSecurityStoreItemCollection(PdfCosArray cosArray)
		{
			this.cosArray = cosArray;

			// Calls the base insert directly so loading existing entries does not insert them into
			// the array a second time.
			for (int i = 0; i < cosArray.Length; i++)
			{
				base.InsertItem(i, new PdfDocumentSecurityStoreItem(cosArray[i] as PdfCosStream));
			}
		}

		/// <summary>
		/// Insert new item into this collection at the specified location.
		/// </summary>
		/// <param name="index">The zero-based index at which item should be inserted.</param>
		/// <param name="newItem">The PdfDocumentSecurityStoreItem to insert.</param>
		protected override void InsertItem(int index, PdfDocumentSecurityStoreItem newItem)
		{
			// Duplicates are silently ignored, so neither the list nor the array changes and the
			// two stay the same length.
			if (IndexOf(newItem) == -1)
			{
				base.InsertItem(index, newItem);
				cosArray.Insert(index, newItem.CosStream);
			}
		}

		/// <summary>
		/// Replaces the item at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the item to replace.</param>
		/// <param name="newItem">The new value.</param>
		protected override void SetItem(int index, PdfDocumentSecurityStoreItem newItem)
		{
			base.SetItem(index, newItem);
			// The array slot is overwritten at the same index, keeping positions aligned with the
			// list.
			cosArray[index] = newItem.CosStream;
		}

		/// <summary>
		/// Removes the item at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the item to remove.</param>
		protected override void RemoveItem(int index)
		{
			// The base call runs first, so an out-of-range index throws before the array is
			// touched.
			base.RemoveItem(index);
			cosArray.RemoveAt(index);
		}

		/// <summary>
		/// Removes all items from the collection.
		/// </summary>
		protected override void ClearItems()
		{
			base.ClearItems();
			cosArray.Clear();
		}
	}
}
