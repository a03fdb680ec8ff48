/*
 * Mirrors every edit of a list field's items into the parent's /Opt array as [Value, Name] pairs,
 * the same order PopulateField reads back. While IsLoading is true, inserts, replacements and
 * removals touch only the in-memory list. Otherwise the parent must already hold an /Opt array
 * whenever items are edited.
 */
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents the collection of <see cref="PdfListItem"/> objects.
	/// </summary>
	public class PdfListItemCollection : Collection<PdfListItem>
	{
		#region private fields
		private PdfListField parent;
		private bool isLoading;
		#endregion

		#region constructors
		internal PdfListItemCollection(PdfListField parent)
		{
			this.parent = parent;
		}
		#endregion

		#region internal properties
		internal bool IsLoading
		{
			set
			{
				isLoading = value;
			}
		}
		#endregion

		#region overrides
		/// <summary>
		/// The pair goes in at the same index so /Opt and the list stay aligned.
		/// </summary>
		protected override void InsertItem(int index, PdfListItem newItem)
		{
			if (!isLoading)
			{
				var opt = parent.CosDictionary[PdfNames.Opt] as PdfCosArray;
				var temp = new PdfCosArray();
				temp.Add(new PdfCosString(newItem.Value));
				temp.Add(new PdfCosString(newItem.Name));
				opt.Insert(index, temp);
			}
			base.InsertItem(index, newItem);
		}
		protected override void SetItem(int index, PdfListItem newItem)
		{
			if (!isLoading)
			{
				var opt = parent.CosDictionary[PdfNames.Opt] as PdfCosArray;
				var temp = new PdfCosArray();
				temp.Add(new PdfCosString(newItem.Value));
				temp.Add(new PdfCosString(newItem.Name));
				opt[index] = temp;
			}
			base.SetItem(index, newItem);
		}
		protected override void RemoveItem(int index)
		{
			if (!isLoading)
			{
				var opt = parent.CosDictionary[PdfNames.Opt] as PdfCosArray;
				opt.RemoveAt(index);
			}
			base.RemoveItem(index);
		}
		protected override void ClearItems()
		{
			// Clearing empties /Opt even while IsLoading is set.
			var opt = parent.CosDictionary[PdfNames.Opt] as PdfCosArray;
			opt.Clear();
			base.ClearItems();
		}
		#endregion
	}
}
