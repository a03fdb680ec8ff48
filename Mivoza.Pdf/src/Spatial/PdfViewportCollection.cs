/*
 * Keeps a list of viewports in step with the COS array it was built from, so that list edits
 * change the array too.
 */
namespace Mivoza.Pdf.Spatial
{
	using System;
	using System.Collections.ObjectModel;
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;

	/// <summary>
	/// Represents a collection of viewports.
	/// </summary>
	public class PdfViewportCollection : Collection<PdfViewport>
	{
		private PdfCosArray cosCollection;

		internal PdfViewportCollection(PdfCosArray collection)
		{
			this.cosCollection = collection;

			// Non-dictionary entries are skipped, so list positions can differ from array
			// positions.
			for (int i = 0; i < collection.Length; i++)
			{
				PdfCosDictionary viewportCosDict = collection[i] as PdfCosDictionary;

				if (viewportCosDict != null)
				{
					PdfViewport viewport = new PdfViewport(viewportCosDict);

					base.InsertItem(this.Count, viewport);
				}
			}
		}

		protected override void InsertItem(int index, PdfViewport newViewport)
		{
			base.InsertItem(index, newViewport);

			// A viewport whose dictionary is already in the array is not added again.
			if (cosCollection.IndexOf(newViewport.CosObject) == -1)
			{
				cosCollection.Insert(index, newViewport.CosObject);
			}
		}
		protected override void SetItem(int index, PdfViewport viewport)
		{
			PdfViewport oldViewport = this[index];

			base.SetItem(index, viewport);

			// The new viewport takes the old one's array position. If the old one is not in the
			// array, the array is left unchanged.
			int cosIndex = cosCollection.IndexOf(oldViewport.CosObject);
			if (cosIndex != -1)
			{
				cosCollection.Remove(oldViewport.CosObject);
				cosCollection.Insert(cosIndex, viewport.CosObject);
			}
		}

		protected override void RemoveItem(int index)
		{
			PdfViewport removedViewport = this[index];

			base.RemoveItem(index);

			cosCollection.Remove(removedViewport.CosObject);
		}

		protected override void ClearItems()
		{
			base.ClearItems();

			// Clears the whole array, including entries skipped at load.
			cosCollection.Clear();
		}
	}
}
