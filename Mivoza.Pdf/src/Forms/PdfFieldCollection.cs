/*
 * Keeps fields in two roles: the form's document-wide collection, where page is null, and a page's
 * collection, where PageContainer is set; the code keeps the two in step. Adding to a page
 * collection registers each widget as a page annotation, then either merges the widgets into an
 * existing field of the same name or registers the field in the document collection. Adding
 * straight to the document collection throws. Removing from a page detaches that page's widgets
 * and drops the field from the document once no widgets are left; removing from the document takes
 * every widget off its page and unbinds the field. The Assure methods change only the list,
 * through base calls.
 */
using System;
using System.Collections.ObjectModel;

using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents collection of acroform Fields.
    /// </summary>
    public class PdfFieldCollection : Collection<PdfField>
    {
        /// <summary>
        /// The owning form. The constructor gives its dictionary an empty /Fields array when none
        /// exists.
        /// </summary>
        private PdfForm form;
        /// <summary>
        /// When set, inserted widgets keep rotation 0 instead of taking the page rotation.
        /// </summary>
        private bool isNewField;
        /// <summary>
        /// Null for the document collection and set for a page's collection; every override
        /// branches on this.
        /// </summary>
        private PdfPage page;

        internal PdfFieldCollection(PdfForm form)
        {
            this.form = form;

            if (form != null)
            {
                PdfCosArray fields = form.CosDictionary[PdfNames.Fields] as PdfCosArray;
                if (fields == null)
                {
                    fields = new PdfCosArray();
                    form.CosDictionary[PdfNames.Fields] = fields;
                }
            }
        }

        #region Internal properties.

        internal bool IsNewField
        {
            set
            {
                this.isNewField = value;
            }
        }

        internal PdfPage PageContainer
        {
            set
            {
                this.page = value;
            }
        }

        #endregion Internal properties.

        #region Private methods.
        /// <summary>
        /// Entry point used by page inserts. It binds the field to the form and lets the form add
        /// or merge it by name. It then appends the field with base.InsertItem unless that name is
        /// already listed, which bypasses the page-only InsertItem check.
        /// </summary>
        internal void AssureFieldIsInThisCollection(PdfField field)
        {
            if (page != null)
            {
                throw new InvalidOperationException("This method can be called only for document Fields.");
            }
            else
            {
                field.Form = this.form;
                this.form.AddOrMergeField(field, field.Name);
                if (this[field.Name] == null)
                {
                    base.InsertItem(this.Count, field);
                }
            }
        }

        protected override void InsertItem(int index, PdfField newItem)
        {
            if (this.page == null)
            {
                throw new ArgumentException("A form field can be added only to the Fields collection of a PdfPage.");
            }

            for (int i = 0; i < newItem.Widgets.Count; i++)
            {
                // A widget with rotation 0 takes the page rotation, so on a page rotated 90 it
                // gets /MK /R 90, unless the field is flagged as new.
                if (newItem.Widgets[i].Rotation == 0 && !this.isNewField)
                {
                    newItem.Widgets[i].Rotation = this.page.Rotation;
                }
                this.page.Annotations.Add(newItem.Widgets[i]);
            }

            bool fieldAlreadyAdded = false;

            // The name is already on this page: both fields are split into separate field and
            // widget dictionaries, each new widget has Field cleared and is added to the existing
            // field, and the new field itself is not inserted.
            if (this[newItem.Name] != null)
            {
                newItem.SeparateWidget();
                this[newItem.Name].SeparateWidget();
                for (int i = 0; i < newItem.Widgets.Count; i++)
                {
                    newItem.Widgets[i].Field = null;
                    this[newItem.Name].Widgets.Add(newItem.Widgets[i]);
                }
                fieldAlreadyAdded = true;
            }

            // Otherwise the document collection is checked. A document field with the same name
            // absorbs the widgets and becomes the item inserted here; a new name is registered in
            // the document collection.
            if (this.page.Document != null && !fieldAlreadyAdded)
            {
                PdfField newField = this.page.Document.Form.Fields[newItem.Name];

                if (newField != null)
                {
                    newItem.SeparateWidget();
                    newField.SeparateWidget();

                    for (int i = 0; i < newItem.Widgets.Count; i++)
                    {
                        newItem.Widgets[i].Field = null;
                        newField.Widgets.Add(newItem.Widgets[i]);
                    }
                    newItem = newField;
                }
                else
                {
                    this.page.Document.Form.Fields.AssureFieldIsInThisCollection(newItem);
                }
            }

            if (!fieldAlreadyAdded)
            {
                // Skips inserting a field object that this page list already holds, for example a
                // document field that is already shown on this page.
                if (this.IndexOf(newItem) == -1)
                {
                    base.InsertItem(index, newItem);
                }
            }
        }

        protected override void RemoveItem(int index)
        {
            PdfField field = this[index];
            if (this.page != null)
            {
                // Iterates backward because each removal shifts the later widget indices.
                for (int i = field.Widgets.Count - 1; i >= 0; i--)
                {
                    if (field.Widgets[i].Page == this.page)
                    {
                        field.Widgets.Remove(field.Widgets[i]);
                    }
                }

                // The field leaves the document collection only when none of its widgets remain on
                // any page.
                if (field.Widgets.Count == 0)
                {
                    if (this.page.Document != null)
                    {
                        this.page.Document.Form.Fields.Remove(field);
                    }
                }
            }
            else
            {
                // Every widget of the field must have a Page here, since each one is removed from
                // its page's annotations before the form unbinds the field.
                for (int i = field.Widgets.Count - 1; i >= 0; i--)
                {
                    field.Widgets[i].Page.Annotations.Remove(field.Widgets[i]);
                }

                this.form.UnBindField(field);
            }
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            // A page collection removes items one at a time through RemoveItem, so widgets and
            // document entries are updated. The document collection instead clears each page's
            // collection, which removes fields through the page branch.
            int count = this.Count;
            if (this.page != null)
            {
                for (int i = count - 1; i >= 0; i--)
                {
                    RemoveAt(i);
                }
            }
            else
            {
                for (int i = 0; i < this.form.Document.Pages.Count; i++)
                {
                    if (this.form.Document.Pages[i].Fields != null)
                    {
                        this.form.Document.Pages[i].Fields.Clear();
                    }
                }
            }
            base.ClearItems();
        }

        /// <summary>
        /// Removes the field from the list only, with none of the widget or form side effects of
        /// RemoveItem; the call does nothing when the field is absent.
        /// </summary>
        internal void AssureFieldRemoved(PdfField field)
        {
            int index = this.IndexOf(field);
            if (index != -1)
            {
                base.RemoveItem(index);
            }
        }

        /// <summary>
        /// Appends the field unless this same object is already listed, with none of InsertItem's
        /// page logic.
        /// </summary>
        internal void AssureFieldAdded(PdfField field)
        {
            if (this.IndexOf(field) == -1)
            {
                base.InsertItem(this.Count, field);
            }
        }

        /// <summary>
        /// Same as the overload above, but inserts at the given index.
        /// </summary>
        internal void AssureFieldAdded(int index, PdfField field)
        {
            if (this.IndexOf(field) == -1)
            {
                base.InsertItem(index, field);
            }
        }

        /// <summary>
        /// Returns the widget whose annotation dictionary is the very same object as the argument
        /// (a reference comparison), or null when no field has such a widget.
        /// </summary>
        internal PdfFieldWidget Search(PdfCosDictionary fieldWidgetDictionary)
        {
            for (int i = 0; i < Count; i++)
            {
                PdfFieldWidgetCollection widgets = this[i].Widgets;
                for (int j = 0; j < widgets.Count; j++)
                {
                    if (widgets[j].AnnotationDictionary == fieldWidgetDictionary)
                    {
                        return widgets[j];
                    }
                }
            }

            return null;
        }
        #endregion Private methods.
        #region Public properties.

        /// <summary>
        /// Gets field by specified name.
        /// </summary>
        /// <param name="name">Field name</param>
        public PdfField this[string name]
        {
            // Linear search comparing names exactly and case-sensitively; the first match wins,
            // and null means no match.
            get
            {
                for (int i = 0; i < Count; i++)
                {
                    if (this[i].Name == name)
                    {
                        return this[i];
                    }
                }

                return null;
            }
        }

        #endregion Public properties.
    }
}
