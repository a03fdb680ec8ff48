/*
 * Keeps a page's annotation list and its /Annots array in step. Insert, replace and remove also
 * set or clear each annotation's Page link, and insert and replace write the /P back-reference to
 * the page. /Annots is created on first use and dropped entirely by clear.
 */
using System.Collections.ObjectModel;

using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents a collection of PdfAnnotation objects.
	/// </summary>
	public class PdfAnnotationCollection : Collection<PdfAnnotation>
	{
		private PdfPage page;

		internal PdfAnnotationCollection(PdfPage page)
		{
			this.page = page;
		}

		//keep Annots array updated when collection of annotations is changed.

		protected override void InsertItem(int index, PdfAnnotation newItem)
		{
			// Duplicates are ignored. Page is assigned after the list insert but before /P is
			// written, so the Page setter still sees no /P and can copy the page rotation.
			if (this.IndexOf(newItem) == -1)
			{
				PdfCosArray annotsArray = this.page.ContentStreamContainer[PdfNames.Annots] as PdfCosArray;
				if (annotsArray == null)
				{
					annotsArray = new PdfCosArray();
					this.page.ContentStreamContainer[PdfNames.Annots] = annotsArray;
				}
				base.InsertItem(index, newItem);
				newItem.Page = this.page;
				// An annotation whose dictionary is already in /Annots joins the list without a
				// second array entry.
				if (annotsArray.IndexOf(newItem.AnnotationDictionary) == -1)
				{
					annotsArray.Insert(index, newItem.AnnotationDictionary);
					newItem.AnnotationDictionary[PdfNames.P] = this.page.ContentStreamContainer;
				}
			}
		}

		protected override void SetItem(int index, PdfAnnotation newItem)
		{
			// The replaced annotation is detached first so that it no longer reports this page.
			this.Items[index].Page = null;
			base.SetItem(index, newItem);
			newItem.Page = this.page;
			PdfCosArray annotsArray = this.page.ContentStreamContainer[PdfNames.Annots] as PdfCosArray;
			if (annotsArray == null)
			{
				annotsArray = new PdfCosArray();
				this.page.ContentStreamContainer[PdfNames.Annots] = annotsArray;
			}
			annotsArray[index] = newItem.AnnotationDictionary;
			newItem.AnnotationDictionary[PdfNames.P] = this.page.ContentStreamContainer;
		}

		protected override void RemoveItem(int index)
		{
			// Requires /Annots to exist, with entries in the same order as the list, because the
			// array entry is removed by index.
			this.Items[index].Page = null;
			base.RemoveItem(index);
			(this.page.ContentStreamContainer[PdfNames.Annots] as PdfCosArray).RemoveAt(index);
		}

		protected override void ClearItems()
		{
			// /P is cleared on every annotation, but Page is not, before /Annots is removed and
			// the list emptied.
			for (int i = this.Count - 1; i >= 0; --i)
			{
				this[i].AnnotationDictionary[PdfNames.P] = null;
			}
			this.page.ContentStreamContainer[PdfNames.Annots] = null;
			base.ClearItems();
		}
	}
}
