/*
 * Keeps a field's widget list in step with the PDF dictionaries behind it. Insertion rejects a
 * widget that already has a field or whose widget type does not match the owner's field type. It
 * then links the widget's annotation dictionary into the owner's Kids array with a Parent
 * back-reference and sets the widget's Field. Removal undoes these links and also takes the widget
 * off its page's annotations. SetItem and ClearItems both go through RemoveItem, so every removed
 * widget is unlinked the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Security.Cryptography;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Annotations;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Collection of the field widgets
    /// </summary>
    public class PdfFieldWidgetCollection : Collection<PdfFieldWidget>
    {
        /// <summary>
        /// Field whose CosDictionary Kids array receives the widget dictionaries added here.
        /// </summary>
        private PdfField mOwner;

        internal PdfFieldWidgetCollection(PdfField owner)
        {
            mOwner = owner;
        }

        /// <summary>
        /// Inserts a widget at the specified index in the collection
        /// </summary>
        /// <param name="index">The index</param>
        /// <param name="newItem">The new item</param>
        protected override void InsertItem(int index, PdfFieldWidget newItem)
        {
            // Field is set only after a successful insert and cleared on removal, so a non-null
            // value means the widget is already linked somewhere.
            if (newItem.Field != null)
            {
                if (newItem.Field == mOwner)
                {
                    throw new ArgumentException("The field widget cannot be added twice to the same field");
                }
                else
                {
                    throw new ArgumentException(
                        "The field widget already belongs to another field. First remove the widget from the first field and then add it to this field.");
                }
            }

            if (mOwner.Type != PdfFieldType.Signature && newItem is PdfSignatureWidget)
            {
                throw new ArgumentException(
                    "A PdfSignatureWidget can be added only to a PdfSignatureField.");
            }

            if (mOwner.Type != PdfFieldType.TextBox && newItem is PdfTextBoxWidget)
            {
                throw new ArgumentException(
                    "A PdfTextBoxWidget can be added only to a PdfTextBoxField.");
            }

            if (mOwner.Type != PdfFieldType.PushButton && newItem is PdfPushButtonWidget)
            {
                throw new ArgumentException(
                    "A PdfPushButtonWidget can be added only to a PdfPushButtonField.");
            }

            if (mOwner.Type != PdfFieldType.ComboBox && newItem is PdfComboBoxWidget)
            {
                throw new ArgumentException(
                    "A PdfDropDownListWidget can be added only to a PdfDropDownListField.");
            }
 
            if (mOwner.Type != PdfFieldType.CheckBox && newItem is PdfCheckBoxWidget)
            {
                throw new ArgumentException(
                    "A PdfCheckBoxWidget can be added only to a PdfCheckBoxField.");
            }

            if (newItem is PdfRadioButtonWidget)
            {
                if (mOwner.Type != PdfFieldType.RadioButton)
                {
                    throw new ArgumentException(
                        "A PdfRadioButtonItem can be added only to a PdfRadioButtonListField.");
                }

                // Radio buttons are linked into an existing Kids array without calling
                // SeparateWidget first; if the owner has no Kids array, nothing is linked here and
                // the general path below handles it.
                PdfCosArray kids = mOwner.CosDictionary[PdfNames.Kids] as PdfCosArray;

                if (kids != null)
                {
                    if (kids.IndexOf(newItem.AnnotationDictionary) == -1)
                    {
                        kids.Add(newItem.AnnotationDictionary);

                        newItem.AnnotationDictionary[PdfNames.Parent] = mOwner.CosDictionary;
                    }
                }
            }

            // If this exact widget instance is already in the list, the call returns without
            // inserting or linking anything.
            if (IndexOf(newItem) == -1)
            {

                // When the widget's dictionary is the field's own merged dictionary, no Kids
                // linking is needed. Otherwise the Kids array is used without a null check, so
                // after SeparateWidget the owner dictionary must hold one.
                if (newItem.AnnotationDictionary != mOwner.CosDictionary)
                {
                    mOwner.SeparateWidget();

                    PdfCosArray kids = mOwner.CosDictionary[PdfNames.Kids] as PdfCosArray;

                    if (kids.IndexOf(newItem.AnnotationDictionary) == -1)
                    {
                        kids.Add(newItem.AnnotationDictionary);

                        newItem.AnnotationDictionary[PdfNames.Parent] = mOwner.CosDictionary;
                    }
                }

                base.InsertItem(index, newItem);

                // Setting Field after the base insert makes any later attempt to add the same
                // widget fail the check at the top.
                newItem.Field = mOwner;

                PdfAnnotationAppearance aa = newItem.NormalAppearance;
            }
        }

        /// <summary>
        /// Sets the element at the specified index
        /// </summary>
        /// <param name="index">The index</param>
        /// <param name="newItem">The new item</param>
        protected override void SetItem(int index, PdfFieldWidget newItem)
        {
            // The old widget is fully unlinked, including from its page, before the new one is
            // validated, so a rejected new widget leaves the slot empty.
            RemoveItem(index);

            InsertItem(index, newItem);
        }

        /// <summary>
        /// Removes the element at the specified index of the collection
        /// </summary>
        /// <param name="index">Represents the index it wants to remove</param>
        protected override void RemoveItem(int index)
        {
            PdfFieldWidget widget = Items[index];

            // Called on the widget's current field before its dictionary is taken out of the
            // owner's Kids array.
            widget.Field.SeparateWidget();

            widget.Field = null;

            (mOwner.CosDictionary[PdfNames.Kids] as PdfCosArray).Remove(widget.AnnotationDictionary);

            widget.AnnotationDictionary[PdfNames.Parent] = null;

            // A widget placed on a page is also removed from that page's annotation list, so it
            // disappears from the page as well as from the field.
            if (widget.Page != null)
            {
                widget.Page.Annotations.Remove(widget);
            }

            base.RemoveItem(index);
        }

        /// <summary>
        /// Clears the collection
        /// </summary>
        protected override void ClearItems()
        {
            // Walks backward because each RemoveItem shrinks the list; going forward would skip
            // every other widget.
            for (int i = Count - 1; i >= 0; i--)
            {
                RemoveItem(i);
            }

            // By this point the list is already empty; every widget has been unlinked through
            // RemoveItem above.
            base.ClearItems();
        }
    }
}
