/*
 * Mirrors a COS array of view dictionaries as a list of Pdf3DView objects. Construction wraps each
 * dictionary element and skips any other element. The overridden insert, set, remove and clear
 * operations apply each change to the list first and then to the same array.
 */
using System.Collections.ObjectModel;

using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents a collection Pdf3DView objects.
	/// </summary>
	public class Pdf3DViewCollection : Collection<Pdf3DView>
	{
		private PdfCosArray viewArray;

		internal Pdf3DViewCollection(PdfCosArray viewArray)
		{
			this.viewArray = viewArray;
			//fill collection.
			for (int i = 0; i < viewArray.Length; i++)
			{
				// Elements that are not dictionaries get no view, so list positions can sit behind
				// array positions.
				PdfCosDictionary viewDictionary = viewArray[i] as PdfCosDictionary;
				if (viewDictionary != null)
				{
					Pdf3DView view = new Pdf3DView(viewDictionary);
					// Adding through Items bypasses InsertItem. That override would find this
					// dictionary already in the array and drop the view.
					Items.Add(view);
				}
			}
		}

		//keep view array updated when collection of views is changed.

		protected override void InsertItem(int index, Pdf3DView newItem)
		{
			// A view whose dictionary is already in the array is ignored without error, so the
			// same dictionary is never listed twice.
			if (this.viewArray.IndexOf(newItem.ViewDictionary) == -1)
			{
				base.InsertItem(index, newItem);
				this.viewArray.Insert(index, newItem.ViewDictionary);
			}
		}

		protected override void SetItem(int index, Pdf3DView newItem)
		{
			base.SetItem(index, newItem);
			this.viewArray[index] = newItem.ViewDictionary;
		}

		protected override void RemoveItem(int index)
		{
			// The dictionary is read before the base removal, which shifts the items.
			PdfCosDictionary removedView = this[index].ViewDictionary;
			base.RemoveItem(index);
			// The array entry is removed by matching the dictionary, not by index.
			this.viewArray.Remove(removedView);
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			this.viewArray.Clear();
		}
	}
}
