namespace Mivoza.Pdf
{
    using Mivoza.Pdf.Core;

    using Mivoza.Pdf.Core.Cos;

    using System;

    using System.Collections.ObjectModel;


    /// <summary>

    /// Represents a collection of PDF outline items.

    /// </summary>

    public class PdfOutlineItemCollection : Collection<PdfOutlineItem>

    {
        /// <summary>
        /// Null for a top-level collection; the document's Outlines dictionary then acts as the
        /// parent, and the document must be set before any change.
        /// </summary>
        private PdfOutlineItem parent;



        private PdfFixedDocument document;



        /// <summary>
        /// When set, inserts leave the parent's Count untouched, so a caller doing a bulk load can
        /// set Count itself, and leave the neighbours they relink marked unchanged.
        /// </summary>
        private bool itemsCountChanging;



        internal PdfOutlineItemCollection(PdfOutlineItem parent)

        {
            this.parent = parent;

            itemsCountChanging = false;
        }



        internal PdfOutlineItem Parent

        {
            get { return parent; }
        }



        internal PdfFixedDocument Document

        {
            set { document = value; }
        }



        internal bool ItemsCountChanging

        {
            set { itemsCountChanging = value; }
        }



        /// <summary>

        /// Inserts an outline item into the collection at the specified index.

        /// </summary>

        /// <param name="index">The zero-based index at which to insert the outline item.</param>

        /// <param name="newItem">The object to insert.</param>

        /// <exception cref="ArgumentNullException">

        /// <paramref name="newItem"/> is a null reference.

        /// </exception>

        protected override void InsertItem(int index, PdfOutlineItem newItem)

        {
            if (newItem == null)

                throw new ArgumentNullException("outline");



            base.InsertItem(index, newItem);

            // The new item must already sit in the list before its siblings are linked, because
            // LinkSiblings reads neighbours by index.
            newItem.Parent = parent;



            // Top-level items point their Parent entry at the catalog's Outlines dictionary rather
            // than at an outline item.
            if (parent == null)
            {
                PdfCosDictionary outlinesDictionary = document.PdfFile.Catalog[PdfNames.Outlines] as PdfCosDictionary;

                if (outlinesDictionary != null)

                    newItem.Dictionary[PdfNames.Parent] = outlinesDictionary;
            }



            LinkSiblings(index, newItem);



            PdfCosDictionary dictionary = null;



            if (parent != null)

                dictionary = parent.Dictionary;

            else

                dictionary = document.PdfFile.Catalog[PdfNames.Outlines] as PdfCosDictionary;



            // The sign of Count marks open (positive) or closed (negative), so the magnitude grows
            // either way: 3 becomes 4, -3 becomes -4, and 0 becomes -1.
            if (itemsCountChanging == false)
            {
                int itemsCount = dictionary.GetKeyValueAsInt("/Count", 0);

                if (itemsCount > 0)

                    itemsCount++;

                else

                    itemsCount--;



                dictionary[PdfNames.Count] = new PdfCosNumber(itemsCount);
            }
        }



        /// <summary>

        /// Sets the item at the specified index to the specified value.

        /// </summary>

        /// <param name="index">The zero-based index of the element to set.</param>

        /// <param name="newItem">The PdfOutlineItem to set at the specified index.</param>

        /// <exception cref="ArgumentNullException">

        /// Thrown if <paramref name="newItem"/> is a null reference.

        /// </exception>

        protected override void SetItem(int index, PdfOutlineItem newItem)

        {
            if (newItem == null)

                throw new ArgumentNullException("outline");



            // The replaced item is unlinked first so it keeps no Prev, Next or parent pointing
            // back into this tree.
            PdfOutlineItem oldItem = this.Items[index];



            oldItem.Dictionary[PdfNames.Prev] = null;

            oldItem.Dictionary[PdfNames.Next] = null;

            oldItem.Parent = null;



            base.SetItem(index, newItem);

            newItem.Parent = parent;

            // As in InsertItem, a top-level item points its Parent entry at the Outlines dictionary.
            if (parent == null)
            {
                PdfCosDictionary outlinesDictionary = document.PdfFile.Catalog[PdfNames.Outlines] as PdfCosDictionary;

                if (outlinesDictionary != null)

                    newItem.Dictionary[PdfNames.Parent] = outlinesDictionary;
            }



            // Count is left unchanged because replacing keeps the number of items the same.
            LinkSiblings(index, newItem);
        }



        /// <summary>

        /// Removes the PdfOutlineItem at the specified position.

        /// </summary>

        /// <param name="index">The zero-based index of the PdfOutlineItem to remove. </param>

        protected override void RemoveItem(int index)

        {
            PdfOutlineItem oldItem = this.Items[index];

            // The sibling links are read from the removed item's own dictionary, which
            // base.RemoveItem does not touch.
            base.RemoveItem(index);



            PdfCosDictionary prevOutlineDictionary = oldItem.Dictionary[PdfNames.Prev] as PdfCosDictionary;

            if (prevOutlineDictionary != null)

                prevOutlineDictionary[PdfNames.Next] = null;



            PdfCosDictionary nextOutlineDictionary = oldItem.Dictionary[PdfNames.Next] as PdfCosDictionary;

            if (nextOutlineDictionary != null)

                nextOutlineDictionary[PdfNames.Prev] = null;



            // Only a middle item leaves two neighbours to join; at either end the neighbour simply
            // keeps the null set above.
            if (prevOutlineDictionary != null && nextOutlineDictionary != null)
            {
                prevOutlineDictionary[PdfNames.Next] = oldItem.Dictionary[PdfNames.Next];
                nextOutlineDictionary[PdfNames.Prev] = oldItem.Dictionary[PdfNames.Prev];
            }



            oldItem.Dictionary[PdfNames.Prev] = null;

            oldItem.Dictionary[PdfNames.Next] = null;



            PdfCosDictionary dictionary = null;

            if (parent != null)

                dictionary = parent.Dictionary;

            else

                dictionary = document.PdfFile.Catalog[PdfNames.Outlines] as PdfCosDictionary;



            // After removal an index of 0 means the head was removed, and the new head is now at
            // position 0, or there is none if the list is empty.
            if (index == 0)
            {
                dictionary[PdfNames.First] = null;

                if (this.Count > 0)

                    dictionary[PdfNames.First] = this.Items[0].Dictionary;
            }


            // Count has already dropped, so index equal to Count means the old tail was removed;
            // the new tail is the last remaining item.
            if (index == this.Count)
            {
                dictionary[PdfNames.Last] = null;

                if (this.Count > 0)

                    dictionary[PdfNames.Last] = this.Items[this.Count - 1].Dictionary;
            }



            // The magnitude shrinks while the sign stays: 4 becomes 3, -4 becomes -3; an existing
            // 0 becomes 1.
            int itemsCount = dictionary.GetKeyValueAsInt("/Count", 0);

            if (itemsCount > 0)

                itemsCount--;

            else

                itemsCount++;



            dictionary[PdfNames.Count] = new PdfCosNumber(itemsCount);



            oldItem.Parent = null;
        }



        /// <summary>

        /// Removes all outline items from the collection.

        /// </summary>

        protected override void ClearItems()

        {
            PdfCosDictionary dictionary = null;

            if (parent != null)

                dictionary = parent.Dictionary;

            else

                dictionary = document.PdfFile.Catalog[PdfNames.Outlines] as PdfCosDictionary;



            // The parent's First, Last and Count are reset before the children are cleared, so the
            // dictionary describes an empty list even though each child still holds its own links.
            dictionary[PdfNames.First] = null;

            dictionary[PdfNames.Last] = null;

            dictionary[PdfNames.Count] = new PdfCosNumber(0);



            foreach (PdfOutlineItem PdfOutlineItem in this.Items)

            {
                // Each item's own children are cleared recursively, which resets their First, Last
                // and Count.
                PdfOutlineItem.Items.Clear();
            }



            base.ClearItems();
        }



        /// <summary>
        /// Links newItem at index to its neighbours and updates the parent's First and Last; the
        /// list must already contain newItem.
        /// </summary>
        private void LinkSiblings(int index, PdfOutlineItem newItem)

        {
            if (index == 0)
            {
                newItem.Dictionary[PdfNames.Prev] = null;

                if (this.Count > 1)
                {
                    newItem.Dictionary[PdfNames.Next] = this.Items[1].Dictionary;

                    this.Items[1].Dictionary[PdfNames.Prev] = newItem.Dictionary;
                    // A neighbour relinked while the file's items are read keeps the links it was
                    // read with, so it stays unchanged; any later relink is a change to be saved.
                    this.Items[1].Dictionary.IsModified = !itemsCountChanging;
                }
                else
                {
                    newItem.Dictionary[PdfNames.Next] = null;
                }



                PdfCosDictionary pdfCosDictionary = null;

                if (parent != null)

                    pdfCosDictionary = parent.Dictionary;

                else

                    pdfCosDictionary = document.PdfFile.Catalog[PdfNames.Outlines] as PdfCosDictionary;



                pdfCosDictionary[PdfNames.First] = newItem.Dictionary;
            }



            // A single-item list hits both this branch and the head branch, so it ends up as both
            // First and Last with no siblings.
            if (index == this.Count - 1)
            {
                newItem.Dictionary[PdfNames.Next] = null;

                if (this.Count > 1)
                {
                    newItem.Dictionary[PdfNames.Prev] = this.Items[index - 1].Dictionary;

                    this.Items[index - 1].Dictionary[PdfNames.Next] = newItem.Dictionary;
                    this.Items[index - 1].Dictionary.IsModified = !itemsCountChanging;
                }
                else
                {
                    newItem.Dictionary[PdfNames.Prev] = null;
                }



                PdfCosDictionary pdfCosDictionary = null;

                if (parent != null)

                    pdfCosDictionary = parent.Dictionary;

                else

                    pdfCosDictionary = document.PdfFile.Catalog[PdfNames.Outlines] as PdfCosDictionary;



                pdfCosDictionary[PdfNames.Last] = newItem.Dictionary;
            }



            // Only strictly interior positions are handled here; the ends were covered above.
            if (index > 0)

                if (index < this.Count - 1)
                {
                    newItem.Dictionary[PdfNames.Prev] = this.Items[index - 1].Dictionary;

                    this.Items[index - 1].Dictionary[PdfNames.Next] = newItem.Dictionary;
                    this.Items[index - 1].Dictionary.IsModified = !itemsCountChanging;



                    newItem.Dictionary[PdfNames.Next] = this.Items[index + 1].Dictionary;

                    this.Items[index + 1].Dictionary[PdfNames.Prev] = newItem.Dictionary;
                    this.Items[index + 1].Dictionary.IsModified = !itemsCountChanging;
                }
        }
    }
}
