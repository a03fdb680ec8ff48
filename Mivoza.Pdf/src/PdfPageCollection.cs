/*
 * Keeps the document's page list in step with the page tree under the catalog's Pages dictionary.
 * Inserts, replacements, removals and clears on the list also edit Kids arrays and Count values in
 * that tree. When a page joins, its form fields and optional content groups are merged with the
 * document's. Removing a page also clears outline destinations that point at it.
 */
namespace Mivoza.Pdf
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;
	using Mivoza.Pdf.Forms;
	using Mivoza.Pdf.Graphics.OptionalContent;
	using Mivoza.Pdf.Actions;
	using Mivoza.Pdf.Destinations;
	/// <summary>
	/// Represents pages collection of a fixed document.
	/// </summary>
	public class PdfPageCollection : Collection<PdfPage>
	{
		private PdfFixedDocument document;

		private PdfCosDictionaryContainer pageTreeRootDictionary;

		internal PdfPageCollection(PdfFixedDocument document, bool enableGraphics, bool enableAnnotations, bool enableFields)
		{
			this.document = document;
			this.pageTreeRootDictionary = document.PdfFile.Catalog[PdfNames.Pages] as PdfCosDictionaryContainer;

			int count = this.pageTreeRootDictionary.GetKeyValueAsInt("/Count", 0);

			PdfCosArray kidsArray = this.pageTreeRootDictionary[PdfNames.Kids] as PdfCosArray;

			// A root without Kids gets an empty Kids array and Count 0, so later inserts find an
			// array to edit.
			if (kidsArray == null)
			{
				kidsArray = new PdfCosArray();
				this.pageTreeRootDictionary[PdfNames.Kids] = kidsArray;
				this.pageTreeRootDictionary[PdfNames.Count] = new PdfCosNumber(0);
			}

			if (document.PdfFile.Reader != null)
			{
				count = document.PdfFile.Reader.Pages.Count;
			}

			for (int i = 0; i < count; i++)
			{
				PdfPage page = new PdfPage(document.PdfFile.Reader.Pages[i] as PdfCosDictionaryContainer, enableGraphics, enableAnnotations, enableFields);
				page.Document = document;
				// Loaded pages are marked unmodified. base.InsertItem is called directly so the
				// override neither rejects them for having a Document nor adds them to Kids again.
				page.ContentStreamContainer.IsModified = false;
				base.InsertItem(i, page);
			}
		}

		protected override void InsertItem(int index, PdfPage newItem)
		{
			if (newItem.Document != null)
			{
				throw new InvalidOperationException("Page already belongs to a document.");
			}

			PdfCosArray kidsArray = this.pageTreeRootDictionary[PdfNames.Kids] as PdfCosArray;

			// A page whose dictionary is already among the root's Kids is not added at all. With
			// empty Kids the page becomes the root's first child; otherwise it is placed next to a
			// neighbouring page under that page's parent.
			if (kidsArray.IndexOf(newItem.ContentStreamContainer) == -1)
			{
				base.InsertItem(index, newItem);

				if (kidsArray.Length == 0)
				{
					kidsArray.Insert(index, newItem.ContentStreamContainer);
					newItem.ContentStreamContainer[PdfNames.Parent] = this.pageTreeRootDictionary;
					this.pageTreeRootDictionary[PdfNames.Count] = new PdfCosNumber(kidsArray.Length);
				}
				else
				{
					JoinParentPageTree(index, newItem.CosDictionary);
				}

				newItem.Document = document;

				for (int j = 0; j < newItem.Fields.Count; j++)
				{
					// If a field with the same name already exists in the document form, the
					// page's field is replaced at the same position with the document's field
					// object.
					PdfField existingField = this.document.Form.Fields[newItem.Fields[j].Name];

					document.Form.Fields.AssureFieldIsInThisCollection(newItem.Fields[j]);

					if (existingField != null)
					{
						newItem.Fields.AssureFieldRemoved(newItem.Fields[j]);

						newItem.Fields.AssureFieldAdded(j, existingField);
					}
				}

				if (newItem.OptionalContentGroups.Count > 0)
				{
					if (this.document.OptionalContentProperties == null)
					{
						this.document.OptionalContentProperties = new PdfOptionalContentProperties();
					}

					for (int m = 0; m < newItem.OptionalContentGroups.Count; m++)
					{
						// Groups are matched by their COS object. Unknown groups are registered
						// with the document, and known ones replace the page's copy, with
						// AllowModification opened only around that write.
						PdfOptionalContentGroup ocGroup = this.document.OptionalContentProperties.OptionalContentGroupList.GetOptionalContentGroupForCosObject(newItem.OptionalContentGroups[m].CosOCG);

						if (ocGroup == null)
						{
							this.document.OptionalContentProperties.OptionalContentGroupList.Add(newItem.OptionalContentGroups[m]);
						}
						else
						{
							newItem.OptionalContentGroups.AllowModification = true;
							newItem.OptionalContentGroups[m] = ocGroup;
							newItem.OptionalContentGroups.AllowModification = false;
						}
					}
				}
			}
		}

		protected override void SetItem(int index, PdfPage newItem)
		{
			if (newItem.Document != null)
			{
				throw new InvalidOperationException("Page already belongs to a document.");
			}

			// The new page takes the replaced page's place under that page's own parent.
			PdfPage oldPage = this[index];
			// A page with no Parent entry is treated as a child of the root.
			PdfCosDictionary parentDictionary = (oldPage.CosDictionary[PdfNames.Parent] as PdfCosDictionary) ?? this.pageTreeRootDictionary;

			base.SetItem(index, newItem);

			PdfCosArray kidsArray = parentDictionary[PdfNames.Kids] as PdfCosArray;

			// Replaces by position in the parent's Kids, so the new page keeps the old page's
			// place in the tree.
			kidsArray[kidsArray.IndexOf(oldPage.CosDictionary)] = newItem.ContentStreamContainer;
			newItem.ContentStreamContainer[PdfNames.Parent] = parentDictionary;

			newItem.Document = document;
		}

		protected override void RemoveItem(int index)
		{
			this[index].Fields.Clear();
			this[index].Document = null;

			PdfPage removedPage = this[index];

			base.RemoveItem(index);

			DecreaseCountInTree(removedPage);

			RemovePageLink(document.Outline, removedPage);
		}

		protected override void ClearItems()
		{
			for (int i = 0; i < this.Count; i++)
			{
				this[i].Fields.Clear();
				this[i].Document = null;
				this[i].CosDictionary[PdfNames.Parent] = null;
			}

			base.ClearItems();

			(this.pageTreeRootDictionary[PdfNames.Kids] as PdfCosArray).Clear();
			this.pageTreeRootDictionary[PdfNames.Count] = new PdfCosNumber(0);
		}

		internal int IndexOf(PdfCosDictionary item)
		{
			for (int i = 0; i < this.Count; i++)
			{
				if (this[i].ContentStreamContainer == item)
				{
					return i;
				}
			}

			return -1;
		}

		private void JoinParentPageTree(int index, PdfCosDictionary cosDictionary)
		{
			PdfPage neighbourPage = null;

			int insertOffset = 1;

			// The new page is already in the list, so index - 1 is the page before it. At index 0
			// the neighbour is the former first page, now at index + 1, and the new dictionary
			// goes before it. Example: a neighbour at Kids position 3 with offset 1 puts the new
			// page at position 4.
			if (index > 0)
			{
				neighbourPage = this[index - 1];

				insertOffset = 1;
			}
			else
			{
				neighbourPage = this[index + 1];

				insertOffset = -1;
			}

			PdfCosDictionary parentDictionary = neighbourPage.CosDictionary[PdfNames.Parent] as PdfCosDictionary;

			if (parentDictionary != null)
			{
				PdfCosArray parentKidsArray = parentDictionary[PdfNames.Kids] as PdfCosArray;

				if (parentKidsArray != null)
				{
					int dicIndex = parentKidsArray.IndexOf(neighbourPage.CosDictionary);

					// For a neighbour at Kids position 0, offset -1 would give -1, so it becomes 0
					// and the page is inserted at the front.
					if (dicIndex == 0 && insertOffset == -1)
					{
						insertOffset = 0;
					}

					parentKidsArray.Insert(dicIndex + insertOffset, cosDictionary);

					cosDictionary[PdfNames.Parent] = parentDictionary;
				}

				while (parentDictionary != null)
				{
					PdfCosNumber dicCount = parentDictionary[PdfNames.Count] as PdfCosNumber;

					if (dicCount != null)
					{
						parentDictionary[PdfNames.Count] = new PdfCosNumber(dicCount.Value + 1);
					}

					parentDictionary = parentDictionary[PdfNames.Parent] as PdfCosDictionary;
				}
			}
		}

		private void DecreaseCountInTree(PdfPage removedPage)
		{
			PdfCosDictionary affected = null;

			PdfCosDictionary cosDictionary = removedPage.CosDictionary;
			PdfCosDictionary parentDictionary = cosDictionary[PdfNames.Parent] as PdfCosDictionary;

			// Walks up from the page: each ancestor's Count drops by one, and the current child is
			// removed from that ancestor's Kids. A node whose Count reaches 0 becomes the child
			// removed at the next level. Example: a page under A (Count 1) under the root (Count
			// 5): A drops to 0 and loses the page, then the root drops to 4 and loses A.
			while (parentDictionary != null)
			{
				affected = null;

				PdfCosNumber dicCount = parentDictionary[PdfNames.Count] as PdfCosNumber;

				if (dicCount != null)
				{
					double value = dicCount.Value - 1;

					parentDictionary[PdfNames.Count] = new PdfCosNumber(value);

					affected = value == 0 ? parentDictionary : null;
				}

				PdfCosArray detachedArray = parentDictionary[PdfNames.Kids] as PdfCosArray;

				if (detachedArray != null && cosDictionary != null)
				{
					detachedArray.Remove(cosDictionary);

					cosDictionary[PdfNames.Parent] = null;
				}

				cosDictionary = affected;

				parentDictionary = parentDictionary[PdfNames.Parent] as PdfCosDictionary;
			}
		}

		private void RemovePageLink(PdfOutlineItemCollection itemCollection, PdfPage page)
		{
			for (int i = 0; i < itemCollection.Count; i++)
			{
				PdfPageDirectDestination destination = null;

				// A GoTo action's destination takes precedence, and the item's own Destination is
				// read only otherwise. A match gets a null Page, and the outline item stays.
				PdfGoToAction action = itemCollection[i].Action as PdfGoToAction;

				if (action != null)
				{
					destination = action.Destination as PdfPageDirectDestination;
				}
				else
				{
					destination = itemCollection[i].Destination as PdfPageDirectDestination;
				}

				if (destination != null)
				{
					if (destination.Page == page)
					{
						destination.Page = null;
					}
				}
			}
		}
	}
}
