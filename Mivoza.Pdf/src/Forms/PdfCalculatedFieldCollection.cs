using System.Collections.ObjectModel;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    ///     Represents a collection of calculated <see cref="PdfField" /> objects.
    /// </summary>
    public class PdfCalculatedFieldCollection : Collection<PdfField>
    {
        private PdfForm form;

        internal PdfCalculatedFieldCollection(PdfForm form)
        {
            this.form = form;

            // A null form is accepted here, but every later change reads the form and would then
            // throw.
            if (form != null)
            {
                PdfCosArray calculationOrder = form.CosDictionary[PdfNames.CO] as PdfCosArray;
                if (calculationOrder == null)
                {
                    calculationOrder = new PdfCosArray();
                    form.CosDictionary[PdfNames.CO] = calculationOrder;
                }

                // Existing entries are loaded in their order, so list indices match the CO array.
                for (int i = 0; i < calculationOrder.Length; i++)
                {
                    PdfCosDictionary fieldDictionary = calculationOrder[i] as PdfCosDictionary;
                    if (fieldDictionary != null)
                    {
                        Items.Add(FormFieldHelper.CreateField(fieldDictionary, false));
                    }
                }
            }
        }

        /// <summary>
        ///     Inserts an item into the collection at the specified index.
        /// </summary>
        /// <param name="index">The reference that specifies the location to insert the item into.</param>
        /// <param name="newItem">The field to insert.</param>
        protected override void InsertItem(int index, PdfField newItem)
        {
            // A field already present is ignored without error, so the list and CO never hold
            // duplicates.
            if (IndexOf(newItem) == -1)
            {
                PdfCosArray calculationOrder = form.CosDictionary[PdfNames.CO] as PdfCosArray;
                if (calculationOrder == null)
                {
                    calculationOrder = new PdfCosArray();
                    form.CosDictionary[PdfNames.CO] = calculationOrder;
                }

                // The list is updated first so a failing insert leaves the CO array untouched.
                base.InsertItem(index, newItem);
                calculationOrder.Insert(index, newItem.CosDictionary);
            }
        }

        /// <summary>
        ///     Sets an item into the collection at the specified index.
        /// </summary>
        /// <param name="index">The reference that specifies the location to insert the item into.</param>
        /// <param name="newItem">The field to set.</param>
        protected override void SetItem(int index, PdfField newItem)
        {
            // Unlike insertion, replacement does not check for duplicates, so the same field can
            // end up at two indices.
            base.SetItem(index, newItem);

            PdfCosArray calculationOrder = form.CosDictionary[PdfNames.CO] as PdfCosArray;
            if (calculationOrder == null)
            {
                calculationOrder = new PdfCosArray();
                form.CosDictionary[PdfNames.CO] = calculationOrder;
            }

            calculationOrder[index] = newItem.CosDictionary;
        }

        /// <summary>
        ///     Removes an item from the collection at the specified index.
        /// </summary>
        /// <param name="index">The index of the item to remove.</param>
        protected override void RemoveItem(int index)
        {
            // Assumes the CO array exists and matches in length; if it was removed externally this
            // throws.
            base.RemoveItem(index);

            (form.CosDictionary[PdfNames.CO] as PdfCosArray).RemoveAt(index);
        }

        /// <summary>
        ///     Removes all items from the collection.
        /// </summary>
        protected override void ClearItems()
        {
            // Removes the CO entry entirely instead of emptying it; later inserts recreate it.
            form.CosDictionary[PdfNames.CO] = null;
            base.ClearItems();
        }
    }
}
