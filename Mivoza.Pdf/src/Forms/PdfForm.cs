/*
 * Wraps the catalog's AcroForm dictionary, creating one with an empty Fields array when absent,
 * and keeps a typed field collection in step with it. LoadFields rebuilds that collection from the
 * Fields array, ties each widget to the page whose Annots array lists it, and then clears the
 * modified flags across the field tree. AddOrMergeField and UnBindField edit the Fields/Kids
 * hierarchy: adding either moves widgets onto an existing field of the same name or grafts the new
 * name path under matching /T partial names, and unbinding detaches a field and prunes ancestors
 * left with no kids. FlattenFields flattens every page and then replaces the AcroForm with an
 * empty one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// PdfForm class
    /// </summary>
    public class PdfForm
    {
        private Dictionary<string, object> mFieldCache;
        /// <summary>
        /// The AcroForm dictionary; ResetAcroForm swaps it for a new one, so CosDictionary returns
        /// whichever is current.
        /// </summary>
        private PdfCosDictionary mAcroForm;
        private PdfFixedDocument mDocument;
        private PdfFieldCollection mFields;
        /// <summary>
        /// Cleared together with the fields when the AcroForm is reset.
        /// </summary>
        private PdfCalculatedFieldCollection mCalculatedFields;

        internal PdfForm(PdfFixedDocument document, PdfCosDictionary catalog)
        {
            mDocument = document;

            mAcroForm = catalog[PdfNames.AcroForm] as PdfCosDictionary;
            // A new AcroForm always gets an empty Fields array, since later code reads Fields as
            // an array and stores it in the catalog.
            if (mAcroForm == null)
            {
                mAcroForm = new PdfCosDictionaryContainer();
                mAcroForm[PdfNames.Fields] = new PdfCosArray();
                catalog[PdfNames.AcroForm] = mAcroForm;
            }

            mFields = new PdfFieldCollection(this);

            mCalculatedFields = new PdfCalculatedFieldCollection(this);

            mFieldCache = new Dictionary<string, object>();
        }

        /// <summary>
        /// Gets the native PDF dictionary for the current form
        /// </summary>
        public PdfCosDictionary CosDictionary
        {
            get { return mAcroForm; }
        }

        internal PdfFixedDocument Document
        {
            get { return mDocument; }
        }

        /// <summary>
        /// Gets a collection of fields of this form
        /// </summary>
        public PdfFieldCollection Fields
        {
            get { return mFields; }
        }

        internal void AddOrMergeField(PdfField field, string name)
        {
            // When a field with this name already exists, the new field's widgets are moved onto
            // it instead of adding a second field.
            if (mFields[name] != null)
            {
                PdfField parentField = mFields[name];

                // Both fields are separated first, so each of them keeps its widgets as separate
                // kid dictionaries before the move.
                parentField.SeparateWidget();
                field.SeparateWidget();

                for (int loop = 0; loop < field.Widgets.Count; ++loop)
                {
                    // Cleared because widget insertion rejects any widget whose Field is already
                    // set.
                    field.Widgets[loop].Field = null;
                    parentField.Widgets.Add(field.Widgets[loop]);
                }
                return;
            }

            PdfCosDictionary lastDict = null;

            PdfCosArray kids = mAcroForm[PdfNames.Fields] as PdfCosArray;
            // Treated root-first, since index 0 is looked up in the top-level Fields array.
            List<PdfCosDictionary> widgetTree = field.FieldNameParts;
            // The path is only grafted when its root dictionary is not already listed in Fields.
            if (kids.IndexOf(widgetTree[0]) == -1)
            {
                for (int loop = 0; loop < widgetTree.Count; ++loop)
                {
                    bool hasSame = false;
                    // Each level's /T partial name is matched against the current kids, and a
                    // match moves the search into that kid's Kids. Example: adding a.b.c while a.b
                    // exists matches a, then b; c is not found, so c's dictionary is appended
                    // under b with Parent b.
                    string partialName = widgetTree[loop].GetKeyValueAsString("/T", string.Empty);
                    for (int i = 0; i < kids.Length; i++)
                    {
                        PdfCosDictionary kidDict = kids[i] as PdfCosDictionary;

                        if (kidDict.GetKeyValueAsString("/T", string.Empty) == partialName)
                        {
                            hasSame = true;
                            lastDict = kidDict;
                            kids = lastDict[PdfNames.Kids] as PdfCosArray;
                            break;
                        }
                    }

                    if (hasSame)
                    {
                        // When every level matched, the new field duplicates an existing terminal
                        // field, so its widget dictionaries are moved into the existing field's
                        // Kids and reparented to it.
                        if (loop + 1 == widgetTree.Count)
                        {
                            FormFieldHelper.SeparateWidget(lastDict);

                            FormFieldHelper.SeparateWidget(widgetTree[loop]);

                            PdfCosArray array = lastDict[PdfNames.Kids] as PdfCosArray;
                            PdfCosArray kidsArray = widgetTree[loop][PdfNames.Kids] as PdfCosArray;
                            for (int i = 0; i < kidsArray.Length; i++)
                            {
                                PdfCosDictionary widgetDict = kidsArray[i] as PdfCosDictionary;
                                array.Add(widgetDict);
                                widgetDict[PdfNames.Parent] = lastDict;
                            }
                        }
                    }
                    else
                    {
                        if (lastDict != null)
                        {
                            widgetTree[loop][PdfNames.Parent] = lastDict;
                        }
                        else
                        {
                            // With no matched ancestor the dictionary becomes a top-level field,
                            // so any stale Parent is cleared.
                            widgetTree[loop][PdfNames.Parent] = null;
                        }

                        kids.Add(widgetTree[loop]);

                        // The lower levels of the path already hang under this dictionary, so
                        // appending it is enough.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Walks upward, detaching the dictionary from its parent's Kids. A parent left with no
        /// kids becomes the next one to detach. Example: removing a.b.c where b has only c removes
        /// c from b, then b from a; if a still has other kids, nothing is removed from Fields.
        /// </summary>
        internal void UnBindField(PdfField field)
        {
            PdfCosDictionary fieldDict = field.CosDictionary;
            PdfCosDictionary parentDict = fieldDict[PdfNames.Parent] as PdfCosDictionary;

            while (parentDict != null)
            {
                PdfCosArray childArray = parentDict[PdfNames.Kids] as PdfCosArray;
                if (childArray == null)
                {
                    // A parent without a Kids array stops the walk, but fieldDict is still
                    // non-null, so it is then removed from the top-level Fields array.
                    break;
                }

                fieldDict[PdfNames.Parent] = null;
                childArray.Remove(fieldDict);

                if (childArray.Length > 0)
                {
                    fieldDict = null;
                    break;
                }

                fieldDict = parentDict;
                parentDict = fieldDict[PdfNames.Parent] as PdfCosDictionary;
            }

            // Non-null only when the walk reached a dictionary with no parent; that top-level
            // dictionary is then removed from the AcroForm's Fields.
            if (fieldDict != null)
            {
                (CosDictionary[PdfNames.Fields] as PdfCosArray).Remove(fieldDict);
            }
        }

        internal void LoadFields()
        {
            if (mAcroForm == null)
            {
                return;
            }

            // Loading rebuilds the collection from scratch.
            mFields.Clear();

            PdfCosArray fields = mAcroForm[PdfNames.Fields] as PdfCosArray;

            for (var i = 0; i < fields.Length; i++)
            {
                var dictionary = fields[i] as PdfCosDictionary;

                if (dictionary != null)
                {
                    // Top-level fields get the AcroForm as Parent. The modified flag is reset so
                    // this link-up is not treated as an edit.
                    if (dictionary[PdfNames.Parent] == null)
                    {
                        dictionary[PdfNames.Parent] = mAcroForm;

                        dictionary.IsModified = false;
                    }
                }
            }

            if (fields != null)
            {
                FormFieldHelper.LoadFields(fields, mFields);
            }


            // For each widget, searches the pages in order for the first Annots array that refers
            // to its dictionary.
            for (int loop = 0; loop < mFields.Count; ++loop)
            {
                PdfField field = mFields[loop];
                field.Form = this;

                for (int i = 0; i < field.Widgets.Count; ++i)
                {
                    int pageIndex = -1;

                    for (int p = 0; p < mDocument.Pages.Count; ++p)
                    {
                        PdfCosDictionary pageDict = mDocument.Pages[p].ContentStreamContainer;

                        PdfCosArray annots = pageDict[PdfNames.Annots] as PdfCosArray;
                        if (annots == null)
                        {
                            // Annots may be stored as an indirect reference, which is resolved
                            // through the reader before the search.
                            PdfCosIndirectReference annotsRef = pageDict[PdfNames.Annots] as PdfCosIndirectReference;
                            if (annotsRef != null)
                            {
                                annots = mDocument.PdfFile.Reader.ResolveReference(annotsRef, mDocument.PdfFile.Reader.SecurityHandler, true) as PdfCosArray;
                            }
                        }

                        if (annots != null)
                        {
                            if (annots.IndexOf(field.Widgets[i].AnnotationDictionary) != -1)
                            {
                                pageIndex = p;
                            }
                            else
                            {
                                // A widget that is not present as the same dictionary object is
                                // matched by comparing each indirect reference's object number
                                // with the number the widget was loaded from.
                                var widgetContainer = field.Widgets[i].AnnotationDictionary as PdfCosDictionaryContainer;
                                if (widgetContainer != null)
                                {
                                    PdfCosIndirectReference widgetRef = null;
                                    for (int k = 0; k < annots.Length; k++)
                                    {
                                        widgetRef = annots[k] as PdfCosIndirectReference;
                                        if (widgetRef != null)
                                        {
                                            if (widgetRef.ObjectNumber == widgetContainer.LoadedNumber)
                                            {
                                                pageIndex = p;
                                            }
                                        }
                                    }
                                }
                            }

                            if (pageIndex != -1)
                            {
                                break;
                            }
                        }
                    }

                    // A widget found on no page is left without a Page, and its field is not
                    // registered with any page.
                    if (pageIndex >= 0)
                    {
                        mDocument.Pages[pageIndex].Fields.AssureFieldAdded(field);
                        field.Widgets[i].Page = mDocument.Pages[pageIndex];
                    }
                }
            }

            fields = mAcroForm[PdfNames.Fields] as PdfCosArray;

            var additionalFields = new Dictionary<PdfCosDictionary, bool>();

            // A fresh random value per load is passed as the cacheId for the deep modified-flag
            // reset.
            var uniqueCacheId = new Random();

            // Clears the modified flags on everything just loaded, so loading alone marks nothing
            // as changed.
            SetFieldsModified(fields, false, additionalFields, uniqueCacheId.Next());
        }

        internal void ResetAcroForm()
        {
            mFields.Clear();
            mCalculatedFields.Clear();

            // Replaces, rather than empties, the AcroForm; the catalog entry is pointed at the new
            // dictionary.
            mAcroForm = new PdfCosDictionaryContainer();
            mAcroForm[PdfNames.Fields] = new PdfCosArray();

            mDocument.PdfFile.Catalog[PdfNames.AcroForm] = mAcroForm;
        }

        /// <summary>
        /// Recursively sets the modified flag on every field dictionary under fields and on its
        /// appearance dictionaries; non-dictionary entries are skipped.
        /// </summary>
        internal void SetFieldsModified(PdfCosArray fields, bool modified, Dictionary<PdfCosDictionary, bool> additionalFields, int cacheId)
        {
            int fieldIndex = 0;
            while (fieldIndex < fields.Length)
            {
                PdfCosDictionary field = fields[fieldIndex] as PdfCosDictionary;
                if (field != null)
                {
                    // additionalFields works as a visited set, so a dictionary reached twice is
                    // processed only once, which also ends recursion on a cycle.
                    if (!additionalFields.ContainsKey(field))
                    {
                        field.IsModified = modified;
                        additionalFields[field] = true;

                        PdfCosArray kids = field[PdfNames.Kids] as PdfCosArray;
                        if (kids != null)
                        {
                            SetFieldsModified(kids, modified, additionalFields, cacheId);
                        }

                        PdfCosDictionary normalAppearance = field[PdfNames.AP] as PdfCosDictionary;
                        if (normalAppearance != null)
                        {
                            normalAppearance.SetModifiedDeep(modified, cacheId);

                            PdfCosDictionary normalContainer = normalAppearance[PdfNames.N] as PdfCosDictionary;
                            if (normalContainer != null)
                            {
                                normalContainer.IsModified = modified;
                                normalContainer.SetModifiedDeep(modified, cacheId);
                            }
                        }
                    }
                }

                ++fieldIndex;
            }
        }

        /// <summary>
        /// Flattens all fields of the current form
        /// </summary>
        public void FlattenFields()
        {
            // Each page flattens its own fields; afterwards the form is reset, so no fields
            // remain.
            for (int loop = 0; loop < mDocument.Pages.Count; ++loop)
            {
                mDocument.Pages[loop].FlattenFormFields();
            }

            ResetAcroForm();
        }

        /// <summary>
        /// Flattens field to page.
        /// </summary>
        /// <param name="field">Field to flatten.</param>
        public void FlattenField(PdfField field)
        {
            FlattenField(field, null);
        }

        /// <summary>
        /// Flattens field to specified structure element.
        /// </summary>
        /// <param name="field">Field to flatten.</param>
        /// <param name="structureElement">Structure element to connect content to.</param>
        public void FlattenField(PdfField field, Mivoza.Pdf.LogicalStructure.PdfStructureElement structureElement)
        {
            // Iterating from the end keeps the remaining indexes valid if flattening removes the
            // widget from the collection.
            for (int i = field.Widgets.Count - 1; i >= 0; i--)
            {
                field.Widgets[i].Flatten(structureElement);
            }
        }
    }
}
