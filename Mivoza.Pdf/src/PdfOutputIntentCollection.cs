namespace Mivoza.Pdf
{
    using Mivoza.Pdf.Core.Cos;

    using System.Collections.Generic;

    using System.Collections.ObjectModel;



    /// <summary>

    /// Represents a collection of output intent dictionaries.

    /// </summary>

    public class PdfOutputIntentCollection : Collection<PdfOutputIntent>

    {
        /// <summary>
        /// This is the document's live output intents array; every edit to the collection is
        /// mirrored into it at the same index.
        /// </summary>
        private PdfCosArray pdfCosArray;



        internal PdfOutputIntentCollection(PdfCosArray pdfCosArray)

        {
            this.pdfCosArray = pdfCosArray;



            // Entries that are not dictionaries are skipped, so collection indexes may differ from
            // array indexes when the array holds other objects.
            for (int i = 0; i < pdfCosArray.Length; i++)
            {
                PdfCosDictionary pdfCosDictionary = pdfCosArray[i] as PdfCosDictionary;

                if (pdfCosDictionary != null)
                {
                    PdfOutputIntent outputIntent = new PdfOutputIntent(pdfCosDictionary);

                    // base.InsertItem is called to load existing entries without inserting them
                    // into the array again.
                    base.InsertItem(this.Count, outputIntent);
                }
            }
        }



        /// <summary>

        /// Inserts an output intent dictionary into the collection at the specified index.

        /// </summary>

        /// <param name="index">The zero-based index at which to insert the output intent.</param>

        /// <param name="newItem">The output intent to insert.</param>

        protected override void InsertItem(int index, PdfOutputIntent newItem)

        {
            // An item already in the collection is ignored silently, so the same dictionary is
            // never written twice.
            if (this.IndexOf(newItem) == -1)
            {
                base.InsertItem(index, newItem);

                pdfCosArray.Insert(index, newItem.Dictionary);
            }
        }



        /// <summary>

        /// Sets the output intent dictionary at the specified index to the specified value.

        /// </summary>

        /// <param name="index">The zero-based index of the element to set.</param>

        /// <param name="newItem">The output intent to set at the specified index.</param>

        protected override void SetItem(int index, PdfOutputIntent newItem)

        {
            base.SetItem(index, newItem);

            pdfCosArray[index] = newItem.Dictionary;
        }



        /// <summary>

        /// Removes the PDF output intent at the specified position.

        /// </summary>

        /// <param name="index">The zero-based index of the output intent to remove.</param>

        protected override void RemoveItem(int index)

        {
            base.RemoveItem(index);

            pdfCosArray.RemoveAt(index);
        }



        /// <summary>

        /// Removes all output intents from the collection.

        /// </summary>

        protected override void ClearItems()

        {
            base.ClearItems();

            pdfCosArray.Clear();
        }
    }
}
