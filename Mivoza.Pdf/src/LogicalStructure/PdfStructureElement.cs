using System;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.LogicalStructure
{
	/// <summary>
	/// Provides document structure information for content.
	/// </summary>
	public class PdfStructureElement : IPdfStructureElementContent
	{
		private PdfCosDictionary treeDictionary;
		private PdfStructureElement parentElement;
		private IPdfStructureElementContent children;
		private PdfPage sourcePage;

		/// <summary>
		/// Gets the element Cos dictionary.
		/// </summary>
		public PdfCosDictionary CosDictionary
		{
			get
			{
				return treeDictionary;
			}
		}

		/// <summary>
		/// Updates the P entry at the same time, so the object model and the Cos tree stay in step.
		/// </summary>
		internal PdfStructureElement Parent
		{
			set
			{
				parentElement = value;
				treeDictionary[PdfNames.P] = parentElement != null ? parentElement.CosDictionary : null;
			}
		}

		/// <summary>
		/// Gets the Cos object of the content.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfCosObject CosContent
		{
			get
			{
				return treeDictionary;
			}
		}

		/// <summary>
		/// Gets or sets the element children.
		/// </summary>
		public IPdfStructureElementContent Children
		{
			get
			{
				return children;
			}

			set
			{
				children = value;
				// K holds either one child's Cos object or, for a collection, its array.
				treeDictionary[PdfNames.K] = children != null ? children.CosContent : null;

				PdfStructureElement structureElement = children as PdfStructureElement;

				if (structureElement != null)
				{
					structureElement.Parent = this;
				}
				else
				{
					PdfStructureElementContentCollection contentCollection = value as PdfStructureElementContentCollection;

					if (contentCollection != null)
					{
						// The collection needs its parent so that items added later also get their
						// P entry set.
						contentCollection.Parent = this;

						for (int i = 0; i < contentCollection.Count; i++)
						{
							structureElement = contentCollection[i] as PdfStructureElement;

							if (structureElement != null)
							{
								structureElement.Parent = this;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets source element page.
		/// Top level elements and elements with Mcr and Obr need to have page set.
		/// This page will be used as default page for elements child elements.
		/// </summary>
		public PdfPage Page
		{
			get
			{
				return sourcePage;
			}

			set
			{
				sourcePage = value;
				treeDictionary[PdfNames.Pg] = sourcePage != null ? sourcePage.CosDictionary : null;
			}
		}

		/// <summary>
		/// Gets element type.
		/// </summary>
		public string Type
		{
			get
			{
				string sType = treeDictionary.GetKeyValueAsString(PdfNames.S, "/");

				if (sType.StartsWith("/"))
				{
					sType = sType.Substring(1);
				}

				sType = SyntaxHelper.UnescapeName(sType);

				return sType;
			}
		}

		/// <summary>
		/// Appends child element.
		/// </summary>
		/// <param name="child">Child element.</param>
		/// <exception cref="System.ArgumentOutOfRangeException"></exception>
		public void AppendChild(IPdfStructureElementContent child)
		{
			if (Children == null)
			{
				Children = child;
			}
			else
			{
				// A second child turns the single K value into an array that holds the first
				// child, so the order of children is kept.
				PdfStructureElementContentCollection elementCollection = children as PdfStructureElementContentCollection;

				if (elementCollection == null)
				{
					elementCollection = new PdfStructureElementContentCollection();
					elementCollection.Add(Children);

					Children = elementCollection;
				}

				elementCollection.Add(child);
			}
		}
	}

	/// <summary>
	/// Represents pdf structure element content collection.
	/// </summary>
	public class PdfStructureElementContentCollection : System.Collections.ObjectModel.Collection<IPdfStructureElementContent>, IPdfStructureElementContent
	{
		private PdfCosArray contentArray;
		private PdfStructureElement parentElement;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfStructureElementContentCollection"/> class.
		/// </summary>
		public PdfStructureElementContentCollection()
		{
			contentArray = new PdfCosArray();
		}

		/// <summary>
		/// Only stored here; it is applied to structure elements as they are inserted or replaced.
		/// </summary>
		internal PdfStructureElement Parent
		{
			set
			{
				parentElement = value;
			}
		}

		/// <summary>
		/// Gets the Cos object of the content.
		/// </summary>
		public PdfCosObject CosContent
		{
			get
			{
				return contentArray;
			}
		}

		/// <summary>
		/// Insert item to collection.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="newItem">The new item.</param>
		/// <exception cref="System.ArgumentOutOfRangeException"></exception>
		protected override void InsertItem(int index, IPdfStructureElementContent newItem)
		{
			// Nested collections are refused because K cannot hold an array inside an array.
			if (newItem is PdfStructureElementContentCollection)
			{
				throw new ArgumentOutOfRangeException("A collection cannot be child of another collection.");
			}

			base.InsertItem(index, newItem);
			// contentArray mirrors the item list index for index; every change must update both.
			contentArray.Insert(index, newItem.CosContent);

			PdfStructureElement structureElement = newItem as PdfStructureElement;

			if (structureElement != null)
			{
				structureElement.Parent = parentElement;
			}
		}

		/// <summary>
		/// Sets an item in a specified location in the collection. Helper method.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="newItem">The new item.</param>
		protected override void SetItem(int index, IPdfStructureElementContent newItem)
		{
			base.SetItem(index, newItem);
			contentArray[index] = newItem.CosContent;

			PdfStructureElement structureElement = newItem as PdfStructureElement;

			if (structureElement != null)
			{
				structureElement.Parent = parentElement;
			}
		}

		/// <summary>
		/// Removes the item from collection. Helper method.
		/// </summary>
		/// <param name="index">Index of item to be removed.</param>
		protected override void RemoveItem(int index)
		{
			// A removed element keeps its P entry pointing at the old parent.
			base.RemoveItem(index);
			contentArray.RemoveAt(index);
		}

		/// <summary>
		/// Clears all items from collection. Helper method.
		/// </summary>
		protected override void ClearItems()
		{
			base.ClearItems();
			contentArray.Clear();
		}
	}
}
