using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.OptionalContent
{
    /// <summary>
    /// A group list that keeps its items aligned index by index with a COS array of group
    /// dictionaries. Lookups by COS object rely on that alignment.
    /// </summary>
    internal class PdfOptionalContentGroupList : Collection<PdfOptionalContentGroup>
    {
        PdfCosArray _cosOCGArray;

        internal PdfOptionalContentGroupList()
        {
            _cosOCGArray = new PdfCosArray();
        }

        internal PdfOptionalContentGroupList(PdfCosDictionary cosOCPropertiesDictionary)
        {
            _cosOCGArray = cosOCPropertiesDictionary[PdfNames.OCGs] as PdfCosArray;
            // When OCGs is missing, an empty array is created and stored back into the dictionary
            // so that later additions are saved.
            if (_cosOCGArray == null)
            {
                _cosOCGArray = new PdfCosArray();
                cosOCPropertiesDictionary[PdfNames.OCGs] = _cosOCGArray;
            }

            for (int i = 0; i < _cosOCGArray.Length; i++)
            {
                var cosOC = _cosOCGArray[i] as PdfCosDictionary;
                if (cosOC != null)
                {
                    PdfOptionalContentGroup optionalContentGroup = new PdfOptionalContentGroup(cosOC);
                    // Calls the base insert directly so the COS array, which already holds these
                    // entries, does not get them inserted a second time.
                    base.InsertItem(Count, optionalContentGroup);
                }
            }
        }

        internal PdfCosArray CosOCGArray
        {
            get
            {
                return _cosOCGArray;
            }
            set
            {
                _cosOCGArray = value;
            }
        }

        /// <summary>
        /// Inserts the specified optional content group into the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="newItem">The optional content group to insert.</param>
        protected override void InsertItem(int index, PdfOptionalContentGroup newItem)
        {
            // A group that is already listed is not added again. Its dictionary is still checked
            // separately against the COS array below.
            if (IndexOf(newItem) == -1)
                base.InsertItem(index, newItem);

            if (_cosOCGArray.IndexOf(newItem.CosOCG) == -1)
            {
                // Appends when the index is past the end of the COS array, which can happen if the
                // two lists have drifted apart in length.
                if (index > _cosOCGArray.Length)
                    _cosOCGArray.Add(newItem.CosOCG);
                else
                    _cosOCGArray.Insert(index, newItem.CosOCG);
            }
        }

        // Replaces the element at the specified index.
        /// <param name="index">The zero-based index at which the item should be replaced.</param>
        /// <param name="newItem">The new value.</param>
        protected override void SetItem(int index, PdfOptionalContentGroup newItem)
        {
            base.SetItem(index, newItem);
            _cosOCGArray[index] = newItem.CosOCG;
        }

        /// <summary>
        /// Removes the optional content group at the specified index from the collection.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be removed.</param>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            _cosOCGArray.RemoveAt(index);
        }

        /// <summary>
        /// Removes all optional content groups from the collection.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            _cosOCGArray.Clear();
        }

        /// <summary>
        /// Returns the item at the same index as the object in the COS array, or null when the
        /// object is not found. This depends on the two lists staying aligned.
        /// </summary>
        internal PdfOptionalContentGroup GetOptionalContentGroupForCosObject(PdfCosObject cosOCG)
        {
            PdfOptionalContentGroup optionalCocntentGroup = null;
            int index = _cosOCGArray.IndexOf(cosOCG);
            if (index != -1)
                optionalCocntentGroup = this[index];
            return optionalCocntentGroup;
        }
    }
}
