namespace Mivoza.Pdf
{
    using Mivoza.Pdf.Core;

    using Mivoza.Pdf.Core.Cos;

    using System;

    using System.Collections.Generic;

    using System.Collections.ObjectModel;



    /// <summary>

    /// Represents a collection of PDF page labeling ranges.

    /// </summary>

    public class PdfPageLabelingRangeCollection : Collection<PdfPageLabelingRange>

    {
        private PdfCosDictionary pdfCosDictionary;



        internal PdfPageLabelingRangeCollection(PdfCosDictionary pdfCosDictionary)

        {
            this.pdfCosDictionary = pdfCosDictionary;



            PdfCosDictionary pageLabelsDictionary = pdfCosDictionary[PdfNames.PageLabels] as PdfCosDictionary;

            if (pageLabelsDictionary != null)
            {
                LoadRange(pageLabelsDictionary);
            }
        }



        private void LoadRange(PdfCosDictionary pdfCosDictionary)

        {
            LoadRange(pdfCosDictionary, new List<PdfCosDictionary>());
        }



        private void LoadRange(PdfCosDictionary pdfCosDictionary, List<PdfCosDictionary> ancestors)

        {
            // The ancestor path guards against Kids references that loop back, which would
            // otherwise recurse without end.
            ancestors.Add(pdfCosDictionary);

            PdfCosArray kidsPdfCosArray = pdfCosDictionary[PdfNames.Kids] as PdfCosArray;
            if (kidsPdfCosArray != null)

                for (int i = 0; i < kidsPdfCosArray.Length; i++)
                {
                    PdfCosDictionary read = kidsPdfCosArray[i] as PdfCosDictionary;

                    if (read != null && !IsAncestor(ancestors, read))

                        LoadRange(read, ancestors);
                }

            // The node is popped before reading Nums so only the current path, not every visited
            // node, counts as an ancestor; shared subtrees are still read.
            ancestors.RemoveAt(ancestors.Count - 1);



            // Nums holds key/value pairs, so an odd trailing entry is ignored: length 5 yields two
            // ranges.
            PdfCosArray numsPdfCosArray = pdfCosDictionary[PdfNames.Nums] as PdfCosArray;

            if (numsPdfCosArray != null)

                for (int i = 0; i < numsPdfCosArray.Length - 1; i += 2)
                {
                    int pageNumber = numsPdfCosArray.GetElementAsInt(i);

                    PdfCosDictionary labeDictionary = numsPdfCosArray[i + 1] as PdfCosDictionary;



                    PdfPageLabelingRange pageLabelingRange = new PdfPageLabelingRange(labeDictionary);

                    pageLabelingRange.DocumentPageNumber = pageNumber;



                    // Ranges are appended in tree traversal order and base.InsertItem keeps the
                    // Nums array from being written back.
                    base.InsertItem(this.Count, pageLabelingRange);
                }
        }



        private static bool IsAncestor(List<PdfCosDictionary> ancestors, PdfCosDictionary node)

        {
            foreach (PdfCosDictionary ancestor in ancestors)
            {
                if (object.ReferenceEquals(ancestor, node))

                    return true;
            }

            return false;
        }



        /// <summary>
        /// Returns the flat Nums array of the PageLabels dictionary, creating both only when create
        /// is true; it may return null otherwise.
        /// </summary>
        private PdfCosArray GetPageLabelsNumsArray(bool create)

        {
            PdfCosArray pageLabelsNumsArray = null;



            PdfCosDictionary pageLabelsDictionary = pdfCosDictionary[PdfNames.PageLabels] as PdfCosDictionary;

            if (pageLabelsDictionary == null && create)
            {
                pageLabelsDictionary = new PdfCosDictionaryContainer();

                this.pdfCosDictionary[PdfNames.PageLabels] = pageLabelsDictionary;
            }



            if (pageLabelsDictionary != null && create && pageLabelsDictionary[PdfNames.Kids] as PdfCosArray != null)
            {
                // A tree with Kids is rewritten as one flat Nums array in collection order so
                // that collection indexes match the array slots.
                pageLabelsDictionary = new PdfCosDictionaryContainer();

                this.pdfCosDictionary[PdfNames.PageLabels] = pageLabelsDictionary;

                PdfCosArray flatArray = new PdfCosArray();

                foreach (PdfPageLabelingRange range in this.Items)
                {
                    flatArray.Insert(flatArray.Length, new PdfCosNumber(range.DocumentPageNumber));

                    flatArray.Insert(flatArray.Length, range.Dictionary);
                }

                pageLabelsDictionary[PdfNames.Nums] = flatArray;
            }



            if (pageLabelsDictionary != null)
            {
                pageLabelsNumsArray = pageLabelsDictionary[PdfNames.Nums] as PdfCosArray;

                if (pageLabelsNumsArray == null && create)
                {
                    pageLabelsNumsArray = new PdfCosArray();

                    pageLabelsDictionary[PdfNames.Nums] = pageLabelsNumsArray;
                }
            }



            return pageLabelsNumsArray;
        }



        /// <summary>

        /// Inserts the specified PDF page labeling range into the collection at the specified index.

        /// </summary>

        /// <param name="index">The zero-based index at which the PdfPageLabelingRange should be inserted.</param>

        /// <param name="newItem">The PdfPageLabelingRange to insert.</param>

        /// <exception cref="ArgumentNullException">

        /// Thrown if <paramref name="newItem"/> is a null reference.

        /// </exception>

        protected override void InsertItem(int index, PdfPageLabelingRange newItem)

        {
            if (newItem == null)

                throw new ArgumentNullException("PageLabelingRange");



            PdfCosArray labelingArray = GetPageLabelsNumsArray(true);

            base.InsertItem(index, newItem);



            // Range i occupies Nums slots 2i and 2i+1; index 2 inserts at slots 4 and 5.
            labelingArray.Insert(2 * index, new PdfCosNumber(newItem.DocumentPageNumber));

            labelingArray.Insert(2 * index + 1, newItem.Dictionary);
        }



        /// <summary>

        /// Sets the value at the specified index to the specified value.

        /// </summary>

        /// <param name="index">The zero-based index of the element to set.</param>

        /// <param name="newItem">

        /// The value to set at the specified index.

        /// </param>

        /// <exception cref="ArgumentNullException">

        /// Thrown if <paramref name="newItem"/> is a null reference.

        /// </exception>

        protected override void SetItem(int index, PdfPageLabelingRange newItem)

        {
            if (newItem == null)

                throw new ArgumentNullException("PageLabelingRange");



            PdfCosArray labelingArray = GetPageLabelsNumsArray(true);

            base.SetItem(index, newItem);



            labelingArray[2 * index] = new PdfCosNumber(newItem.DocumentPageNumber);

            labelingArray[2 * index + 1] = newItem.Dictionary;
        }



        /// <summary>

        /// Removes the element at the specified index of the collection.

        /// </summary>

        /// <param name="index">The zero-based index of the element to remove.</param>

        protected override void RemoveItem(int index)

        {
            base.RemoveItem(index);



            PdfCosArray labelingArray = GetPageLabelsNumsArray(false);

            if (labelingArray != null)
            {
                // Removing at 2i twice drops the key and then the value, which has shifted into
                // the same slot.
                labelingArray.RemoveAt(2 * index);

                labelingArray.RemoveAt(2 * index);
            }
        }



        /// <summary>

        /// Removes all elements from the collection.

        /// </summary>

        protected override void ClearItems()

        {
            base.ClearItems();



            PdfCosArray labelingArray = GetPageLabelsNumsArray(false);

            if (labelingArray != null)
            {
                labelingArray.Clear();
            }
        }
    }
}
