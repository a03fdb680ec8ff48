using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.PdfFunctions
{
    /// <summary>
    /// Represents collection of PDF function objects.
    /// </summary>
    public class PdfFunctionCollection : Collection<PdfFunction>
    {
        /// <summary>
        /// The COS array is kept in step with the collection, so every edit here is mirrored into
        /// the PDF array.
        /// </summary>
        PdfCosArray _cosArray;

        internal PdfFunctionCollection(PdfCosArray cosArray)
        {
            _cosArray = cosArray;

            for (int i = 0; i < cosArray.Length; i++)
            {
                var cosFunction = cosArray[i] as PdfCosDictionaryContainer;
                if (cosFunction == null)
                {
                    // When an entry is not a direct dictionary, it is resolved through its
                    // indirect node.
                    var cosIndirectFunction = cosArray.GetElement(i) as PdfCosDictionary;
                    if (cosIndirectFunction != null)
                        cosFunction = cosIndirectFunction.AsContainer();
                }

                if (cosFunction != null)
                {
                    // An unknown FunctionType makes CreateFromCosFunction return null, and that
                    // null is still added to the collection.
                    PdfFunction function = PdfFunction.CreateFromCosFunction(cosFunction);
                    // Calls the base insert to avoid reinserting the existing COS entry. Entries
                    // that resolve to no dictionary are skipped, which can leave later indexes out
                    // of line with the COS array.
                    base.InsertItem(Count, function);
                }
            }
        }

        /// <summary>
        /// Inserts the specified PDF function into the collection at the specified index.
        /// </summary>
        /// <param name="index">The index at whitch item should be inserted.</param>
        /// <param name="newItem">The item to insert.</param>
        protected override void InsertItem(int index, PdfFunction newItem)
        {
            base.InsertItem(index, newItem);

            // A function whose dictionary is already in the array is not inserted again, so the
            // same dictionary never appears twice.
            if (_cosArray.IndexOf(newItem.CosDictionary) == -1)
                _cosArray.Insert(index, newItem.CosDictionary);
        }

        // Replaces the element at the specified index.
        /// <param name="index">The index at whitch item should be replaced.</param>
        /// <param name="newItem">The new value.</param>
        protected override void SetItem(int index, PdfFunction newItem)
        {
            base.SetItem(index, newItem);
            _cosArray[index] = newItem.CosDictionary;
        }

        /// <summary>
        /// Removes the PDF function at the specified index from the collection.
        /// </summary>
        /// <param name="index">The index at whitch item should be removed.</param>
        protected override void RemoveItem(int index)
        {
            PdfFunction removedItem = this[index];
            base.RemoveItem(index);
            // Removes by identity rather than by index, since the indexes may have drifted when
            // entries were skipped during loading.
            _cosArray.Remove(removedItem.CosDictionary);
        }

        /// <summary>
        /// Removes all PDF functions from the collection.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            _cosArray.Clear();
        }
    }
}
