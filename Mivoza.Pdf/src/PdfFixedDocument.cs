/*
 * Loads, edits, merges and saves a PDF document by building page, outline, form, name-tree,
 * attachment, optional-content and metadata objects over the catalog of a PdfFile, then writing
 * them back into that catalog on save. InitDocument runs once from each constructor and fills the
 * fields in a fixed order, because form loading, link binding, named destinations and optional
 * content look pages up in the page collection built first. InsertFile merges another file's
 * pages, outline, scripts, attachments and optional-content order into these same collections.
 * Save first pushes the collections back into catalog entries, then writes the file in full or
 * incrementally, and finally seeks back into the written stream to fill in signature byte ranges
 * and signature values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.DigitalSignatures;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.OptionalContent;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.NetStandard;


namespace Mivoza.Pdf
{
    /// <summary>
    /// Represents a fixed PDF document.
    /// </summary>
    public class PdfFixedDocument : PdfDocument
    {
        #region members
        /// <summary>
        /// Features passed when opening. It is null for a new document and for the single-argument
        /// stream constructor. Save uses it to choose between a full write (null) and an
        /// incremental write (non-null). When it is null, InitDocument falls back to a features
        /// object built with true.
        /// </summary>
        PdfDocumentFeatures openFeatures;																											

        /// <summary>
        /// Object count handed to WriteIncremental. It is 1 by default, or the reader's
        /// cross-reference size when the document was opened with an explicit features object.
        /// </summary>
        long objectCount;

        /// <summary>
        /// Indexed like the reader's cross-reference entries. Each slot holds that entry's
        /// StreamReference, or stays null where the entry itself is null. Filled at the end of
        /// InitDocument, and only when the file has a reader.
        /// </summary>
        PdfCosObject[] loadedObjects;

        /// <summary>
        /// Map from structure element dictionaries to their wrapper objects. Each InitDocument call
        /// creates it empty.
        /// </summary>
        Dictionary<PdfCosDictionary, PdfStructureElement> structureElements;
                                                                                                    
        /// <summary>
        /// Built only when the catalog's Extensions dictionary has an ADBE dictionary, and null
        /// otherwise.
        /// </summary>
        PdfVersionExtension versionExtension;																								
        
        /// <summary>
        /// Null when the features disable pages. In that case form loading, link binding and page
        /// preparation before writing are all skipped.
        /// </summary>
        PdfPageCollection pages;
        /// <summary>
        /// Created by LoadOutline only when outline loading is enabled. AppendFile reads its Count,
        /// so it must be non-null there.
        /// </summary>
        PdfOutlineItemCollection outline;
        /// <summary>
        /// Created only when both pages and document form fields are enabled. Signature preparation
        /// and patching on save go through it.
        /// </summary>
        PdfForm form;
        /// <summary>
        /// Loaded when named destinations are enabled. On save it is written back as a flat name
        /// tree by UpdateNamedDestinations.
        /// </summary>
        PdfNamedDestinationCollection namedDestinations;
        /// <summary>
        /// InsertFile checks incoming script names against this collection by name to avoid
        /// duplicates.
        /// </summary>
        PdfJavaScriptBlockCollection javaScriptBlocks;
        /// <summary>
        /// InsertFile uses attachment names here as keys for its collision check.
        /// UpdateFileAttachments writes the collection to the EmbeddedFiles tree.
        /// </summary>
        PdfDocumentFileAttachmentCollection fileAttachments;
        PdfOutputIntentCollection outputIntents;
        /// <summary>
        /// Always created by InitDocument. When it is empty on save, the PageLabels entry is
        /// removed from the catalog.
        /// </summary>
        PdfPageLabelingRangeCollection pageLabelingRanges;

        /// <summary>
        /// Shared by InsertFile, BuildDisplayTree and UpdateOptionalContentProperties. It is set
        /// from the catalog's OCProperties on load or through the property setter, which also
        /// updates the catalog.
        /// </summary>
        PdfOptionalContentProperties optionalContentProperties;													

        /// <summary>
        /// Present only when the catalog holds a Metadata stream. On save it is refreshed from
        /// documentInformation.
        /// </summary>
        PdfXmpMetadata xmpMetadata;

        /// <summary>
        /// Action from the catalog's OpenAction, loaded only when that entry is a dictionary.
        /// </summary>
        PdfAction openAction;
        /// <summary>
        /// These five are read from the WC, WS, DS, WP and DP entries of the catalog's AA
        /// dictionary. The as-cast leaves a field null when the stored action is not a JavaScript
        /// action.
        /// </summary>
        PdfJavaScriptAction willCloseAction;
        PdfJavaScriptAction willSaveAction;
        PdfJavaScriptAction didSaveAction;
        PdfJavaScriptAction willPrintAction;
        PdfJavaScriptAction didPrintAction;

        /// <summary>
        /// Wraps the file's Info dictionary when there is one. UpdateXmpMetadata copies it into the
        /// XMP metadata on save.
        /// </summary>
        PdfDocumentInformation documentInformation;
        PdfViewerPreferences viewerPreferences;

        /// <summary>
        /// When set, Save assigns structure parents through it before anything else is prepared.
        /// </summary>
        PdfStructureTree structureTree;

        #endregion

        #region constructors
        /// <summary>
        /// Create new PDF document.
        /// </summary>
        public PdfFixedDocument()
        {
            // openFeatures stays null, so InitDocument uses default features and Save writes this
            // document in full.
            pdfFile = new PdfFile();
            InitDocument(pdfFile);
        }

        /// <summary>
        /// Open existing PDF document
        /// </summary>
        /// <param name="stream">Read access stream containing PDF document.</param>
        /// <exception cref="PdfException">If the PDF format error was detected.</exception>
        /// <exception cref="IOException">If there was I/O exception during opening PDF document.</exception>
        /// <exception cref="NotSupportedException">If PDF document is encrypted or signed, but license does not
        /// support encrypted or signed PDF document processing.</exception>
        /// <exception cref="LicenseException">If the application license check is failed.</exception>
        /// <remarks>If you plan to modify the PDF document then preserving excessive PDF data constructs
        /// that affect document integrity or signatures would be desired.
        /// The <see cref="PdfDocumentFeatures"/> is always created during opening PDF document.
        /// Use <see cref="Pages"/> property to access <see cref="PdfPageCollection"/> object containing
        /// all the pages in the document. Use <see cref="Outline"/> property to access <see cref="PdfOutlineItemCollection"/> 
        /// object containing document outline items. Use <see cref="Form"/> property to access
        /// <see cref="PdfForm"/> representing interactive form in the document (AcroForm). Use <see cref="JavaScriptBlocks"/>
        /// property to access all JavaScript code blocks embedded in the document. Use <see cref="FileAttachments"/> 
        /// property to access file attachments embedded in the document.
        /// </remarks>
        public PdfFixedDocument(Stream stream) : this(stream, null, null) { }

        /// <summary>
        /// Open existing PDF document
        /// </summary>
        /// <param name="stream">Read access stream containing PDF document.</param>
        /// <param name="password">Owner or User or both password for password protected PDF document or null.</param>
        /// <param name="documentFeatures">An instance of the document features or null.</param>
        /// <exception cref="PdfException">If the PDF format error was detected.</exception>
        /// <exception cref="IOException">If there was I/O exception during opening PDF document.</exception>
        /// <exception cref="NotSupportedException">If PDF document is encrypted or signed, but license does not
        /// support encrypted or signed PDF document processing.</exception>
        /// <exception cref="LicenseException">If the application license check is failed.</exception>
        /// <remarks>If you plan to modify the PDF document then preserving excessive PDF data constructs
        /// that affect document integrity or signatures would be desired.
        /// If the password passed is null then either empty string password is used to open or user is
        /// prompted to enter password. The user prompt specifying invalid password might occur more 
        /// than once causing three attempts to enter password. For each prompt the <see cref="PdfDocumentOpenInfo"/>
        /// object passed containing the information whether the password entered is owner password and previous
        /// password if any attempted.
        /// Use <see cref="Pages"/> property to access <see cref="PdfPageCollection"/> object containing
        /// all the pages in the document. Use <see cref="Outline"/> property to access <see cref="PdfOutlineItemCollection"/> 
        /// object containing document outline items. Use <see cref="Form"/> property to access
        /// <see cref="PdfForm"/> representing interactive form in the document (AcroForm). Use <see cref="JavaScriptBlocks"/>
        /// property to access all JavaScript code blocks embedded in the document. Use <see cref="FileAttachments"/> 
        /// property to access file attachments embedded in the document.
        /// </remarks>
        public PdfFixedDocument(Stream stream, string password, PdfDocumentFeatures documentFeatures)
        {
            // openFeatures must be stored before InitDocument runs, because InitDocument reads it
            // to choose loading options and the object count.
            pdfFile = new PdfFile(stream, password, documentFeatures);
            openFeatures = documentFeatures;
            InitDocument(pdfFile);
        }
        #endregion

        #region public methods

        /// <summary>
        /// Appends specified PDF file at the end of document.
        /// </summary>
        /// <param name="stream">Input stream containing PDF file loaded for reading.</param>
        public void AppendFile(Stream stream)
        {
            // Inserts after the last page and after the last top-level outline item. Both Pages
            // and Outline must be non-null, which needs pages and outline loading enabled.
            InsertFile(Pages.Count, Outline.Count, stream);
        }

        /// <summary>
        /// Inserts specified PDF file in document at specified location (page index, outline index).
        /// </summary>
        /// <param name="pageIndex">Page index where start inserting specified PDF file.</param>
        /// <param name="outlineIndex">Index of the outline item where insert outline items of the specified PDF file.</param>
        /// <param name="stream">Input stream containing PDF file loaded for reading.</param>
        public void InsertFile(int pageIndex, int outlineIndex, Stream stream)
        {
            // The other file is opened without a password and without a features object.
            PdfFile otherFile = new PdfFile(stream);

            PdfPage page = null;
            // A one-element index array, reused so the other file's pages are extracted one at a
            // time.
            int[] p = new int[1];

            for (int i = 0; i < otherFile.PageCount; i++)
            {
                p[0] = i;
                // Extracted page i goes to pageIndex + i, so the inserted pages keep their order.
                // Inserting a 3-page file at index 2 fills indexes 2, 3 and 4, and the old page 2
                // moves to index 5.
                page = otherFile.ExtractPages(p, true)[0];

                Pages.Insert(pageIndex + i, page);
            }

            // The outline is extracted before any destinations are resolved, so its items still
            // carry the other file's page numbers and names at this point.
            PdfOutlineItemCollection outline = otherFile.ExtractOutlines();

            PdfNamedDestinationCollection namedDest = otherFile.ExtractNamedDestinations(true);

            // Page-number destinations of the incoming named destinations are shifted by pageIndex
            // so they count pages in this document. With pageIndex 4, page number 1 becomes 5.
            for (int i = 0; i < namedDest.Count; i++)
            {
                PdfPageNumberDestination dest = namedDest[i].Destination as PdfPageNumberDestination;

                if (dest != null)
                {
                    dest.PageNumber = dest.PageNumber + pageIndex;
                }
            }

            // Links and outline items are resolved only after all pages are inserted, because both
            // look pages up in this document's Pages at pageIndex plus a page number.
            ResolveLinkDestinations(this, pageIndex, otherFile.PageCount, namedDest);
            ResolveOutlineDestinations(this, pageIndex, outline, namedDest);

            // Top-level items go to outlineIndex + k in their original order. Nested items come
            // along inside each item.
            for (int k = 0; k < outline.Count; k++)
            {
                Outline.Insert(k + outlineIndex, outline[k]);
            }

            PdfJavaScriptBlockCollection scripts = otherFile.ExtractJavaScriptFragments();

            int index = 0;

            // A script whose name already exists here is renamed until no block has the name. A
            // clash on "init" first gives "init_0". If that also exists, the loop appends "_1" to
            // the current name, giving "init_0_1", then "init_0_1_2", and so on.
            for (int k = 0; k < scripts.Count; k++)
            {
                // The suffix counter restarts at 0 for each incoming script.
                index = 0;

                if (JavaScriptBlocks[scripts[k].Name] != null)
                {
                    scripts[k].Name = scripts[k].Name + "_" + index.ToString();

                    while (JavaScriptBlocks[scripts[k].Name] != null)
                    {
                        index++;

                        scripts[k].Name = scripts[k].Name + "_" + index.ToString();
                    }
                }

                JavaScriptBlocks.Add(scripts[k]);
            }

            PdfDocumentFileAttachmentCollection attachments = otherFile.ExtractFileAttachments();

            // Attachments follow the same renaming rule as scripts, applied to NameObject.Value.
            // For example, "a" becomes "a_0", then "a_0_1" while clashes remain.
            for (int k = 0; k < attachments.Count; k++)
            {
                index = 0;

                if (FileAttachments[attachments[k].NameObject.Value] != null)
                {
                    attachments[k].NameObject.Value = attachments[k].NameObject.Value + "_" + index.ToString();

                    while (FileAttachments[attachments[k].NameObject.Value] != null)
                    {
                        index++;

                        attachments[k].NameObject.Value = attachments[k].NameObject.Value + "_" + index.ToString();
                    }
                }

                FileAttachments.Add(attachments[k]);
            }

            // The incoming Order array is merged only when this document already has optional
            // content properties and the other file has an OCProperties dictionary whose D
            // dictionary holds an Order array. Otherwise the other file's display order is not
            // carried over.
            if (optionalContentProperties != null)
            {
                if (otherFile.Reader.OCProperties != null)
                {
                    PdfCosDictionary ocDict = otherFile.Reader.OCProperties[PdfNames.D] as PdfCosDictionary;

                    if (ocDict != null)
                    {
                        PdfCosArray optionalContentOrder = ocDict[PdfNames.Order] as PdfCosArray;

                        if (optionalContentOrder != null)
                        {
                            // A temporary root collects the built nodes so they can be appended
                            // one by one to this document's display tree. The root itself is never
                            // added.
                            PdfOptionalContentDisplayTreeNode tempRootNode = new PdfOptionalContentDisplayTreeNode("dummy");

                            this.BuildDisplayTree(tempRootNode, optionalContentOrder);

                            for (int k = 0; k < tempRootNode.Nodes.Count; k++)
                            {
                                this.optionalContentProperties.DisplayTree.Nodes.Add(tempRootNode.Nodes[k]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns a PDF Order array into display tree nodes under parentNode. Indirect references
        /// become group nodes and strings become label nodes. A nested array is built recursively
        /// under the node created just before it, or under parentNode if none has been created yet.
        /// Other entry types are ignored. For Order [A, [B, C], "Label"] this gives A with children
        /// B and C, then a Label node beside A.
        /// </summary>
        private void BuildDisplayTree(PdfOptionalContentDisplayTreeNode parentNode, PdfCosArray orderArray)
        {
            PdfOptionalContentDisplayTreeNode node = parentNode;

            for (int i = 0; i < orderArray.Length; i++)
            {
                PdfCosIndirectReference opRef = orderArray[i] as PdfCosIndirectReference;

                if (opRef != null)
                {
                    for (int k = 0; k < this.optionalContentProperties.OptionalContentGroupList.Count; k++)
                    {
                        // A reference is matched against this document's group list by comparing
                        // each group's original object number with the referenced object number.
                        // Every matching group gets a node, and a reference with no match adds
                        // nothing and leaves the current node unchanged.
                        if ((this.optionalContentProperties.OptionalContentGroupList[k].CosOCG as PdfCosDictionaryContainer).OriginalObjectNumber == opRef.ObjectNumber)
                        {
                            node = new PdfOptionalContentDisplayTreeNode(this.optionalContentProperties.OptionalContentGroupList[k]);
                            parentNode.Nodes.Add(node);
                        }
                    }
                }
                else
                {
                    PdfCosString optionalContentName = orderArray[i] as PdfCosString;

                    if (optionalContentName != null)
                    {
                        node = new PdfOptionalContentDisplayTreeNode(optionalContentName.Value);
                        parentNode.Nodes.Add(node);
                    }
                    else
                    {
                        PdfCosArray optionalContentOrder = orderArray[i] as PdfCosArray;

                        if (optionalContentOrder != null)
                        {
                            this.BuildDisplayTree(node, optionalContentOrder);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites destinations of link annotations on the pageCount pages starting at pageIndex.
        /// The link's own destination is used first, and its GoTo action's destination only when
        /// the link has none. Named destinations are replaced by the matching entry of
        /// namedDestinations, or left as they are when the name is unknown. Page-number
        /// destinations become direct page destinations. Annotations are read from this document's
        /// Pages, and the target pages from document.Pages.
        /// </summary>
        private void ResolveLinkDestinations(PdfFixedDocument document, int pageIndex, int pageCount, PdfNamedDestinationCollection namedDestinations)
        {
            for (int i = 0; i < pageCount; i++)
            {
                PdfAnnotationCollection annotations = Pages[i + pageIndex].Annotations;

                for (int k = 0; k < annotations.Count; k++)
                {
                    PdfLinkAnnotation link = annotations[k] as PdfLinkAnnotation;

                    if (link != null)
                    {
                        if (link.Destination != null)
                        {
                            if (link.Destination.Type == PdfDestinationType.NamedDestination)
                            {
                                PdfNamedDestination namedDest = namedDestinations[(link.Destination as PdfNamedDestination).Name];

                                if (namedDest != null)
                                {
                                    link.Destination = namedDest.Destination;
                                }
                            }
                            else if (link.Destination.Type == PdfDestinationType.PageNumberDestination)
                            {
                                PdfPageNumberDestination pageNumDest = link.Destination as PdfPageNumberDestination;

                                // Builds a new array holding the items of the page-number
                                // destination's array, which becomes the array of the new direct
                                // destination.
                                PdfCosArray optionalContentOrder = new PdfCosArray();

                                for (int j = 0; j < pageNumDest.CosArray.Length; j++)
                                {
                                    optionalContentOrder.Add(pageNumDest.CosArray[j]);
                                }

                                PdfPageDirectDestination d = null;

                                // Page numbers count from the start of the inserted file, so
                                // pageIndex is added. Inserting at 4, page number 1 maps to
                                // Pages[5]. When that index is past the last page, the link's
                                // destination becomes null.
                                if ((pageIndex + pageNumDest.PageNumber) < document.Pages.Count)
                                {
                                    d = new PdfPageDirectDestination(optionalContentOrder);
                                    d.Page = document.Pages[pageIndex + pageNumDest.PageNumber];
                                }

                                link.Destination = d;
                            }
                        }
                        else
                        {
                            // Links without a destination fall back to a GoTo action. The same
                            // named and page-number rules apply to the action's destination.
                            PdfGoToAction gta = link.Action as PdfGoToAction;

                            if (gta != null)
                            {
                                if (gta.Destination != null)
                                {
                                    if (gta.Destination.Type == PdfDestinationType.NamedDestination)
                                    {
                                        PdfNamedDestination namedDest = namedDestinations[(gta.Destination as PdfNamedDestination).Name];

                                        if (namedDest != null)
                                        {
                                            gta.Destination = namedDest.Destination;
                                        }
                                    }
                                    else if (gta.Destination.Type == PdfDestinationType.PageNumberDestination)
                                    {
                                        PdfPageNumberDestination pageNumDest = gta.Destination as PdfPageNumberDestination;

                                        PdfCosArray optionalContentOrder = new PdfCosArray();

                                        for (int j = 0; j < pageNumDest.CosArray.Length; j++)
                                        {
                                            optionalContentOrder.Add(pageNumDest.CosArray[j]);
                                        }

                                        PdfPageDirectDestination d = null;

                                        // Same range rule as for link destinations: an index at or
                                        // beyond Pages.Count sets the action's destination to
                                        // null.
                                        if ((pageIndex + pageNumDest.PageNumber) < document.Pages.Count)
                                        {
                                            d = new PdfPageDirectDestination(optionalContentOrder);
                                            d.Page = document.Pages[pageIndex + pageNumDest.PageNumber];
                                        }

                                        gta.Destination = d;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same named and page-number rewriting to outline items and their GoTo
        /// actions, then recurses into each item's children with the same pageIndex and
        /// namedDestinations. A direct destination is built for every page-number destination, so
        /// pageIndex plus the page number must be a valid index into Pages.
        /// </summary>
        private void ResolveOutlineDestinations(PdfFixedDocument document, int pageIndex, PdfOutlineItemCollection outlineItems, PdfNamedDestinationCollection namedDestinations)
        {
            for (int i = 0; i < outlineItems.Count; i++)
            {
                if (outlineItems[i].Destination != null)
                {
                    if (outlineItems[i].Destination.Type == PdfDestinationType.NamedDestination)
                    {
                        PdfNamedDestination namedDest = namedDestinations[(outlineItems[i].Destination as PdfNamedDestination).Name];

                        if (namedDest != null)
                        {
                            outlineItems[i].Destination = namedDest.Destination;
                        }
                    }
                    else if (outlineItems[i].Destination.Type == PdfDestinationType.PageNumberDestination)
                    {
                        PdfPageNumberDestination pageNumDest = outlineItems[i].Destination as PdfPageNumberDestination;

                        PdfCosArray optionalContentOrder = new PdfCosArray();

                        for (int j = 0; j < pageNumDest.CosArray.Length; j++)
                        {
                            optionalContentOrder.Add(pageNumDest.CosArray[j]);
                        }

                        PdfPageDirectDestination d = new PdfPageDirectDestination(optionalContentOrder);
                        d.Page = document.Pages[pageIndex + pageNumDest.PageNumber];

                        outlineItems[i].Destination = d;
                    }
                }
                else
                {
                    PdfGoToAction gta = outlineItems[i].Action as PdfGoToAction;

                    if (gta != null)
                    {
                        if (gta.Destination != null)
                        {
                            if (gta.Destination.Type == PdfDestinationType.NamedDestination)
                            {
                                PdfNamedDestination namedDest = namedDestinations[(gta.Destination as PdfNamedDestination).Name];

                                if (namedDest != null)
                                {
                                    gta.Destination = namedDest.Destination;
                                }
                            }
                            else if (gta.Destination.Type == PdfDestinationType.PageNumberDestination)
                            {
                                PdfPageNumberDestination pageNumDest = gta.Destination as PdfPageNumberDestination;

                                PdfCosArray optionalContentOrder = new PdfCosArray();

                                for (int j = 0; j < pageNumDest.CosArray.Length; j++)
                                {
                                    optionalContentOrder.Add(pageNumDest.CosArray[j]);
                                }

                                PdfPageDirectDestination d = new PdfPageDirectDestination(optionalContentOrder);
                                d.Page = document.Pages[pageIndex + pageNumDest.PageNumber];

                                gta.Destination = d;
                            }
                        }
                    }
                }

                // Child items are resolved with the same page offset, because all of them come
                // from the same inserted file.
                if (outlineItems[i].Items.Count > 0)
                {
                    this.ResolveOutlineDestinations(document, pageIndex, outlineItems[i].Items, namedDestinations);
                }
            }
        }
        #endregion

        #region public properties


        /// <summary>
        /// Gets the collection of PDF document's pages.
        /// </summary>
        public PdfPageCollection Pages
        {
            get
            {
                return pages;
            }
        }


        /// <summary>
        /// Gets the collection outline items of PDF document.
        /// </summary>
        public PdfOutlineItemCollection Outline
        {
            get
            {
                return outline;
            }
        }


        /// <summary>
        /// Gets the PDF interactive form (AcroForms).
        /// </summary>
        public PdfForm Form
        {
            get
            {
                return form;
            }
        }


        /// <summary>
        /// Gets the collection of JavaScript code blocks stored in PDF document.
        /// </summary>
        public PdfJavaScriptBlockCollection JavaScriptBlocks
        {
            get
            {
                return javaScriptBlocks;
            }
        }


        /// <summary>
        /// Gets the collection of file attachments stored in PDF document.
        /// </summary>
        public PdfDocumentFileAttachmentCollection FileAttachments
        {
            get
            {
                return fileAttachments;
            }
        }

        /// <summary>
        /// Gets or sets optional content properties.
        /// </summary>
        public PdfOptionalContentProperties OptionalContentProperties
        {
            get
            {
                return this.optionalContentProperties;
            }
            // Assigning a value also stores its OCProperties dictionary in the catalog. Assigning
            // null removes that catalog entry.
            set
            {
                this.optionalContentProperties = value;

                if (this.optionalContentProperties != null)
                {
                    pdfFile.Catalog[PdfNames.OCProperties] = this.optionalContentProperties.CosOCPropertiesDictionary;

                    return;
                }

                pdfFile.Catalog[PdfNames.OCProperties] = null;
            }
        }

        #endregion

        #region internal methods

        /// <summary>
        /// Called by Save after the name trees and optional content are updated and before
        /// signatures are prepared. Does nothing when pages is null because pages are disabled.
        /// </summary>
        internal void PreparePagesForWrite()
        {
            if (this.pages != null)
            {
                for (int i = 0; i < this.Pages.Count; i++)
                {
                    this.Pages[i].PrepareForWrite();
                }
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// For each dictionary in the form's Fields array, clears the Parent entry and merges the
        /// field's own DR resources into the form's default resources. The result is written back
        /// as the form's DR. The starting resources come from the form's DR and may be null, and
        /// entries that are not dictionaries are skipped. With fields F1 and F2 each holding a DR,
        /// the result is MergeResources(MergeResources(formDR, F1.DR), F2.DR).
        /// </summary>
        private void PrepareFormFields()
        {
            if (this.Form != null)
            {
                PdfCosDictionary defaultResourceDictionary = this.Form.CosDictionary[PdfNames.DR] as PdfCosDictionary;

                if (this.Form != null)
                {
                    PdfCosArray fieldArray = this.Form.CosDictionary[PdfNames.Fields] as PdfCosArray;

                    if (fieldArray != null)
                    {
                        for (int i = 0; i < fieldArray.Length; i++)
                        {
                            PdfCosDictionary fieldDict = fieldArray[i] as PdfCosDictionary;

                            if (fieldDict != null)
                            {
                                // The field's IsModified value is saved and restored, so removing
                                // Parent alone does not change that flag.
                                bool savedModStatus = fieldDict.IsModified;

                                fieldDict[PdfNames.Parent] = null;

                                fieldDict.IsModified = savedModStatus;

                                PdfCosDictionary fieldDefaultResourceDictionary = fieldDict[PdfNames.DR] as PdfCosDictionary;

                                if (fieldDefaultResourceDictionary != null)
                                {
                                    defaultResourceDictionary = PageCoordinates.MergeResources(defaultResourceDictionary, fieldDefaultResourceDictionary);
                                }
                            }
                        }
                    }

                    this.Form.CosDictionary[PdfNames.DR] = defaultResourceDictionary;
                }
            }
        }

        /// <summary>
        /// Writes the JavaScript blocks into the catalog's Names/JavaScript name tree, creating the
        /// Names dictionary and the tree dictionary when either is missing. Nothing is written when
        /// the collection is null or empty, so any existing tree stays as it was.
        /// </summary>
        private void UpdateJavaScriptBlocks()
        {
            if (this.javaScriptBlocks != null)
            {
                if (this.javaScriptBlocks.Count > 0)
                {
                    PdfCosDictionary nameDict = pdfFile.Catalog[PdfNames.Names] as PdfCosDictionary;

                    if (nameDict == null)
                    {
                        nameDict = new PdfCosDictionary();
                        pdfFile.Catalog[PdfNames.Names] = nameDict;
                    }

                    PdfCosDictionary jsDict = nameDict[PdfNames.JavaScript] as PdfCosDictionary;

                    if (jsDict == null)
                    {
                        jsDict = new PdfCosDictionaryContainer();
                        nameDict[PdfNames.JavaScript] = jsDict;
                    }

                    // Sorted before writing, because a name tree's Names array lists its keys in
                    // sorted order.
                    this.javaScriptBlocks.Sort();

                    jsDict[PdfNames.Names] = this.javaScriptBlocks.NamesArray;
                }
            }
        }

        /// <summary>
        /// Writes the named destinations into the catalog's Names/Dests tree, creating any missing
        /// dictionaries. A null or empty collection leaves the catalog untouched.
        /// </summary>
        private void UpdateNamedDestinations()
        {
            if (this.namedDestinations != null)
            {
                if (this.namedDestinations.Count > 0)
                {
                    PdfCosDictionary nameDict = pdfFile.Catalog[PdfNames.Names] as PdfCosDictionary;

                    if (nameDict == null)
                    {
                        nameDict = new PdfCosDictionary();
                        pdfFile.Catalog[PdfNames.Names] = nameDict;
                    }

                    PdfCosDictionary nameTreeDict = nameDict[PdfNames.Dests] as PdfCosDictionary;

                    if (nameTreeDict == null)
                    {
                        nameTreeDict = new PdfCosDictionaryContainer();
                        nameDict[PdfNames.Dests] = nameTreeDict;
                    }

                    // Sorted for the same reason as the JavaScript tree: the flat Names array must
                    // be in key order.
                    this.namedDestinations.Sort();

                    nameTreeDict[PdfNames.Names] = this.namedDestinations.CosArray;

                    // Drop any Kids from the destinations name tree; we're going to write all the
                    // desintations in the Names element of the dictionary using the flat name tree format.
                    nameTreeDict[PdfNames.Kids] = null;
                }
            }
        }

        /// <summary>
        /// Writes the attachments into the catalog's Names/EmbeddedFiles tree after sorting them by
        /// name, creating missing dictionaries. A null or empty collection leaves the tree as
        /// loaded.
        /// </summary>
        protected override void UpdateFileAttachments()
        {
            if (this.fileAttachments != null)
            {
                if (this.fileAttachments.Count > 0)
                {
                    PdfCosDictionary nameDict = PdfFile.Catalog[PdfNames.Names] as PdfCosDictionary;

                    if (nameDict == null)
                    {
                        nameDict = new PdfCosDictionary();
                        PdfFile.Catalog[PdfNames.Names] = nameDict;
                    }

                    PdfCosDictionary nameTreeDict = nameDict[PdfNames.EmbeddedFiles] as PdfCosDictionary;

                    if (nameTreeDict == null)
                    {
                        nameTreeDict = new PdfCosDictionaryContainer();
                        nameDict[PdfNames.EmbeddedFiles] = nameTreeDict;
                    }

                    this.fileAttachments.Sort();

                    nameTreeDict[PdfNames.Names] = this.fileAttachments.NamesArray;
                }
            }
        }

        /// <summary>
        /// Undoes the placeholder added by LoadOutline. When the catalog's Outlines dictionary
        /// still carries the marker key, the marker is removed, and the whole Outlines entry is
        /// removed if there are no outline items. The catalog's modified flag is restored
        /// afterwards, so this cleanup alone leaves that flag unchanged.
        /// </summary>
        private void RemoveOutlineMarker()
        {
            PdfCosDictionary oulinesDict = pdfFile.Catalog[PdfNames.Outlines] as PdfCosDictionary;

            if (oulinesDict != null)
            {
                if (oulinesDict["/Source:MIVOZA.Pdf"] != null)
                {
                    bool modStatus = pdfFile.Catalog.IsModified;

                    // Reads Outline here. This works because only LoadOutline adds the marker, and
                    // it does so only when outline loading is enabled.
                    if (this.Outline.Count == 0)
                    {
                        pdfFile.Catalog[PdfNames.Outlines] = null;
                    }

                    oulinesDict["/Source:MIVOZA.Pdf"] = null;

                    pdfFile.Catalog.IsModified = modStatus;
                }
            }
        }

        /// <summary>
        /// Removes PageLabels from the catalog when no labeling ranges remain, restoring the
        /// catalog's modified flag around the removal. When ranges exist, the catalog entry is left
        /// as is.
        /// </summary>
        private void UpdatePageLabels()
        {
            if (this.pageLabelingRanges.Count == 0)
            {
                bool modStatus = pdfFile.Catalog.IsModified;

                PdfFile.Catalog[PdfNames.PageLabels] = null;

                pdfFile.Catalog.IsModified = modStatus;
            }
        }

        /// <summary>
        /// Copies the document information into the XMP metadata only when both exist. A document
        /// without a Metadata stream gets none from this step.
        /// </summary>
        private void UpdateXmpMetadata()
        {
            if (this.xmpMetadata != null)
            {
                if (this.documentInformation != null)
                {
                    this.xmpMetadata.UpdateFromDocumentInformation(this.documentInformation);
                }
            }
        }

        /// <summary>
        /// Rebuilds the default configuration (D) of the optional content properties before saving.
        /// Each group is sorted into the default On, Off and Locked lists by its states. It also
        /// goes into the View, Print or Export list when its state differs from VisibleWhenOn,
        /// PrintWhenVisible or ExportWhenVisible. D gets Order from the display tree and, when any
        /// of the three lists is non-empty, an AS array. When there are no properties or no groups,
        /// OCProperties is removed and the catalog's modified flag is restored.
        /// </summary>
        private void UpdateOptionalContentProperties()
        {
            bool modStatus = pdfFile.Catalog.IsModified;

            if (this.optionalContentProperties != null)
            {
                if (this.optionalContentProperties.OptionalContentGroupList.Count > 0)
                {
                    // Groups whose state differs from the default for each event. Each non-empty
                    // list becomes the OCGs of one AS usage dictionary.
                    PdfCosArray visibilityGroupList = new PdfCosArray();
                    PdfCosArray printGroupList = new PdfCosArray();
                    PdfCosArray exportGroupList = new PdfCosArray();

                    for (int i = 0; i < this.optionalContentProperties.OptionalContentGroupList.Count; i++)
                    {
                        if (this.optionalContentProperties.OptionalContentGroupList[i].DefaultState == PdfOptionalContentGroupDefaultState.On)
                        {
                            this.optionalContentProperties.DefaultOptionalContentGroupListOn.Add(this.optionalContentProperties.OptionalContentGroupList[i]);
                        }
                        else if (this.optionalContentProperties.OptionalContentGroupList[i].DefaultState == PdfOptionalContentGroupDefaultState.Off)
                        {
                            this.optionalContentProperties.DefaultOptionalContentGroupListOff.Add(this.optionalContentProperties.OptionalContentGroupList[i]);
                        }

                        if (this.optionalContentProperties.OptionalContentGroupList[i].Locked == true)
                        {
                            this.optionalContentProperties.DefaultOptionalContentGroupListLocked.Add(this.optionalContentProperties.OptionalContentGroupList[i]);
                        }

                        if (this.optionalContentProperties.OptionalContentGroupList[i].VisibilityState != PdfOptionalContentGroupVisibilityState.VisibleWhenOn)
                        {
                            visibilityGroupList.Add(this.optionalContentProperties.OptionalContentGroupList[i].CosOCG);
                        }

                        if (this.optionalContentProperties.OptionalContentGroupList[i].PrintState != PdfOptionalContentGroupPrintState.PrintWhenVisible)
                        {
                            printGroupList.Add(this.optionalContentProperties.OptionalContentGroupList[i].CosOCG);
                        }

                        if (this.optionalContentProperties.OptionalContentGroupList[i].ExportState != PdfOptionalContentGroupExportState.ExportWhenVisible)
                        {
                            exportGroupList.Add(this.optionalContentProperties.OptionalContentGroupList[i].CosOCG);
                        }
                    }

                    // D must already exist in the OCProperties dictionary. Order is replaced from
                    // the display tree on every save.
                    PdfCosDictionary ocgDefaultConfigurationDict = this.optionalContentProperties.CosOCPropertiesDictionary[PdfNames.D] as PdfCosDictionary;

                    ocgDefaultConfigurationDict[PdfNames.Order] = this.optionalContentProperties.DisplayTree.Nodes.ToArray();

                    PdfCosArray autoStateArray = null;

                    // AS is created only when at least one event list is non-empty. Example: one
                    // group whose PrintState is not PrintWhenVisible, with the other states
                    // default, gives an AS holding a single dictionary with Event Print, OCGs
                    // [group] and Category [Print].
                    if ((visibilityGroupList.Length > 0) || (printGroupList.Length > 0) || (exportGroupList.Length > 0))
                    {
                        autoStateArray = new PdfCosArray();
                        ocgDefaultConfigurationDict[PdfNames.AS] = autoStateArray;
                    }

                    if (visibilityGroupList.Length > 0)
                    {
                        PdfCosArray categoryList = new PdfCosArray();
                        categoryList.Add(PdfNames.View);

                        PdfCosDictionary visibilityStateDict = new PdfCosDictionary();
                        visibilityStateDict[PdfNames.Event] = PdfNames.View;
                        visibilityStateDict[PdfNames.OCGs] = visibilityGroupList;
                        visibilityStateDict[PdfNames.Category] = categoryList;

                        autoStateArray.Add(visibilityStateDict);
                    }

                    if (printGroupList.Length > 0)
                    {
                        PdfCosArray categoryList = new PdfCosArray();
                        categoryList.Add(PdfNames.Print);

                        PdfCosDictionary printStateDict = new PdfCosDictionary();
                        printStateDict[PdfNames.Event] = PdfNames.Print;
                        printStateDict[PdfNames.OCGs] = printGroupList;
                        printStateDict[PdfNames.Category] = categoryList;

                        autoStateArray.Add(printStateDict);
                    }

                    if (exportGroupList.Length > 0)
                    {
                        PdfCosArray categoryList = new PdfCosArray();
                        categoryList.Add(PdfNames.Export);

                        PdfCosDictionary exportStateDict = new PdfCosDictionary();
                        exportStateDict[PdfNames.Event] = PdfNames.Export;
                        exportStateDict[PdfNames.OCGs] = exportGroupList;
                        exportStateDict[PdfNames.Category] = categoryList;

                        autoStateArray.Add(exportStateDict);
                    }

                    // The early return keeps OCProperties in the catalog. The removal below runs
                    // only without properties or without groups.
                    return;
                }
            }

            pdfFile.Catalog[PdfNames.OCProperties] = null;

            pdfFile.Catalog.IsModified = modStatus;
        }

        /// <summary>
        /// Saves the PDF document.
        /// </summary>
        /// <param name="stream">Write access output stream where the PDF document will be saved.</param>
        /// <param name="securityHandler">Security handler used to encrypt the document or null if the document should be
        /// saved without encryption.</param>
        /// <param name="enableObjectCompression">When true will enable object compression, otherwise objects will not be compressed.</param>
        /// <exception cref="NotSupportedException">If PDF document encryption specified, but the security handler would
        /// not perform document encryption.</exception>
        /// <exception cref="IOException">If there was an I/O exception during saving PDF document.</exception>
        /// <exception cref="LicenseException">If PDF document encryption required but provided license does not
        /// allow applications for PDF document encryption.</exception>
        /// <exception cref="ObjectDisposedException">If the document has already been disposed.</exception>
        /// <exception cref="ArgumentNullException">If stream is null.</exception>
        /// <remarks>Specify null for the <paramref name="securityHandler"/> to save document without encryption.
        /// Specify valid <see cref="PdfSecurityHandler"/> object for password protected or encrypted document 
        /// with public key certificates.
        /// The PDF document should contain at least one page. When enableObjectCompression is true file size will 
        /// be reduced. However if PDF document contain signatures then signatures might be invalid if third party
        /// not able to decompress objects streams.</remarks>
        public override void Save(Stream stream, PdfSecurityHandler securityHandler, bool enableObjectCompression)
        {
            // Structure parents are assigned first, before pages are prepared for writing.
            if (this.structureTree != null)
            {
                this.structureTree.AssignStructParents();
            }

            // The order matters. Catalog entries and pages are brought up to date before the file
            // is written. Signature dictionaries are created before writing so they appear in the
            // output, and signature values are patched in only after writing.
            this.PrepareFormFields();
            this.RemoveOutlineMarker();
            this.UpdatePageLabels();
            this.UpdateJavaScriptBlocks();
            this.UpdateNamedDestinations();
            this.UpdateFileAttachments();
            this.UpdateOptionalContentProperties();
            this.UpdateXmpMetadata();
            this.PreparePagesForWrite();
            this.PrepareSignatures();

            if (securityHandler != null)
            {
                // The handler receives the document id and builds its keys before writing, because
                // the same id is passed to the writer.
                securityHandler.DocumentId = id;
                securityHandler.InitializeKeys();
            }

            // Documents created new, or opened without an explicit features object, are rewritten
            // in full. Opening with a features object switches to an incremental write starting
            // from objectCount, which does not take enableObjectCompression.
            if (this.openFeatures == null)
            {
                pdfFile.WriteFull(stream, id, securityHandler, enableObjectCompression);
            }
            else
            {
                pdfFile.WriteIncremental(stream, id, securityHandler, this.objectCount);
            }

            // Runs after the write because it seeks back to offsets recorded during it. The stream
            // must support seeking, and its position is not restored after a patch.
            this.WriteSignatures(stream);
        }

        /// <summary>
        /// For each signature field holding a PdfDigitalSignature, sets the form's SigFlags to 3
        /// when it is absent; in the PDF standard this value sets both the signatures-exist and
        /// append-only bits. It also creates the signature dictionary and sets the signing time
        /// when the signature has a certificate or is a document time stamp.
        /// </summary>
        private void PrepareSignatures()
        {
            if (this.Form == null)
            {
                return;
            }

            for (int k = 0; k < this.Form.Fields.Count; k++)
            {
                PdfSignatureField signatureField = this.Form.Fields[k] as PdfSignatureField;

                if ((signatureField != null) && (signatureField.Signature != null))
                {
                    PdfDigitalSignature signature = signatureField.Signature as PdfDigitalSignature;

                    if (signature != null)
                    {
                        if (this.Form.CosDictionary[PdfNames.SigFlags] == null)
                        {
                            this.Form.CosDictionary[PdfNames.SigFlags] = new PdfCosNumber(3);
                        }

                        if ((signature.Certificate != null) || (signatureField.Signature is PdfDocumentTimeStamp))
                        {
                            signature.CreateSignatureDictionary();
                            signature.SetSigningTime();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Patches each signature field's ByteRange and Contents in the written output. The byte
        /// range covers the file from offset 0 up to ContentsStart and from ContentsEnd to the
        /// stream position at entry, leaving out the Contents value. With ContentsStart 1000,
        /// ContentsEnd 9000 and position 12000, "[0 1000 9000 3000]" is written at
        /// ByteRangePosition. The signature value is then computed over those ranges and written as
        /// hex at ContentsStart.
        /// </summary>
        private void WriteSignatures(Stream stream)
        {
            if (this.Form == null)
            {
                return;
            }

            // Taken once, before any patching, so it marks the end of the written data and is the
            // same for every signature.
            long save_pos = stream.Position;

            for (int k = 0; k < this.Form.Fields.Count; k++)
            {
                PdfSignatureField signatureField = this.Form.Fields[k] as PdfSignatureField;

                if (signatureField != null)
                {
                    if (signatureField.Signature != null)
                    {
                        PdfBaseDigitalSignature signature = signatureField.Signature;

                        long byteRangeValueOffset1 = signature.ContentsStart;
                        long byteRangeValueOffset2 = signature.ContentsEnd;
                        long byteRangeValueOffset2Resolved = save_pos - byteRangeValueOffset2;
                        long contentsValueOffsetCorrection = signature.ByteRangePosition;

                        String byteRangeString;

                        // The byte range is written only when ContentsStart is positive.
                        if (byteRangeValueOffset1 > 0)
                        {
                            byteRangeString = String.Format(CultureInfo.InvariantCulture, "[0 {0} {1} {2}]", byteRangeValueOffset1, byteRangeValueOffset2, byteRangeValueOffset2Resolved);

                            // Shorter strings are padded with spaces to 34 characters, so the
                            // 18-character example above gets 16 spaces. Longer strings are
                            // written unpadded.
                            if (byteRangeString.Length < 34)
                            {
                                byteRangeString = byteRangeString.PadRight(34, ' ');
                            }

                            long newPos = stream.Seek(contentsValueOffsetCorrection, SeekOrigin.Begin);

                            byte[] byteRangeStringBytes = WinAnsiTableEncoding.Instance.GetBytes(byteRangeString);

                            stream.Write(byteRangeStringBytes, 0, byteRangeStringBytes.Length);
                        }

                        PdfCmsDigitalSignature cmsDigitalSignature = signatureField.Signature as PdfCmsDigitalSignature;

                        // A CMS signature counts as custom when its OnComputeSignature callback is
                        // set. Such a signature is computed even when its certificate has no
                        // private key.
                        bool isCustomCmsSignature = cmsDigitalSignature == null ? false : cmsDigitalSignature.OnComputeSignature != null;

                        // Signature data is computed for signatures that are not
                        // PdfComputedDigitalSignature and whose certificate has a private key or a
                        // custom callback. It is always computed for document time stamps and
                        // custom signatures. Any other signature keeps the Contents that was
                        // written.
                        if (((signature is PdfComputedDigitalSignature) == false) && (signature.Certificate != null && (signature.Certificate.HasPrivateKey || isCustomCmsSignature))
                            || ((signatureField.Signature is PdfDocumentTimeStamp) || (signatureField.Signature is PdfCustomDigitalSignature)))
                        {
                            // The wrapper gets the same four numbers as the ByteRange array, so
                            // the signature is computed over exactly the ranges just written.
                            SignedRangesStream sc = new SignedRangesStream(stream, new long[] { 0, byteRangeValueOffset1, byteRangeValueOffset2, byteRangeValueOffset2Resolved });
                            byte[] signatureData = signature.ComputeSignatureData(sc);

                            if (signatureData != null)
                            {
                                // Shorter results are zero-filled up to ContentsLength before hex
                                // conversion: 3000 bytes with a ContentsLength of 8192 become 8192
                                // bytes. Longer results are written at full length.
                                if (signatureData.Length < signature.ContentsLength)
                                {
                                    byte[] signatureDataResized = new byte[signature.ContentsLength];

                                    Array.Copy(signatureData, signatureDataResized, signatureData.Length);

                                    signatureData = signatureDataResized;
                                }

                                String signatureString = StringHelper.ToHexString(signatureData);

                                // Written at ContentsStart, which is the first byte left out of
                                // the byte range.
                                long bla = stream.Seek(byteRangeValueOffset1, SeekOrigin.Begin);

                                byte[] signatureStringBytes = WinAnsiTableEncoding.Instance.GetBytes(signatureString);

                                stream.Write(signatureStringBytes, 0, signatureStringBytes.Length);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Initializes the document.
        /// </summary>
        /// <param name="file">PDF file instance to initialize.</param>
        protected override void InitDocument(PdfFile file)
        {
            // Builds the document-level objects from the file's catalog, one step per feature
            // flag, in an order later steps rely on. Pages come first, since forms, link binding,
            // named destinations and optional content look pages up. The page labels, actions,
            // output intents, optional content and metadata steps run regardless of the flags.
            // Afterwards the catalog's modified flag is cleared, and the object count and loaded
            // objects used when saving are recorded.
            base.InitDocument(file);

            // The security handler comes from the file, which dealt with any password while
            // opening.
            securityHandler = file.SecurityHandler;

            structureElements = new Dictionary<PdfCosDictionary, PdfStructureElement>();

            PdfDocumentFeatures f = this.openFeatures;

            if (f == null)
            {
                // Without explicit features, a features object built with true supplies the
                // loading options.
                f = new PdfDocumentFeatures(true);
            }

            // Perms is removed before the modified flag is cleared at the end, so this removal
            // alone does not leave the catalog marked as changed.
            file.Catalog[PdfNames.Perms] = null;

            if (f.EnablePages == true)
            {
                this.pages = new PdfPageCollection(this, f.EnablePageGraphics, f.EnablePageAnnotations, f.EnableDocumentFormFields);
            }

            this.LoadVersionExtension();

            if (f.EnableDocumentOutline == true)
            {
                this.LoadOutline();
            }

            if (f.EnablePages == true)
            {
                if (f.EnableDocumentFormFields == true)
                {
                    // The form is loaded only when both pages and form fields are enabled, after
                    // the page collection exists.
                    this.LoadForm(file.Catalog);
                }
            }

            if (f.EnablePages == true)
            {
                if (f.EnablePageAnnotations == true)
                {
                    // Binding also loads each page's annotations, so it needs page annotations
                    // enabled in addition to pages.
                    this.BindLinkDestinations();
                }
            }

            if (f.EnableDocumentFileAttachments == true)
            {
                this.LoadFileAttachments();
            }

            if (f.EnableDocumentNamedDestinations == true)
            {
                this.LoadNamedDestinations();
            }

            if (f.EnableDocumentJavaScriptBlocks == true)
            {
                this.LoadJavaScriptBlocks();
            }

            // These steps run regardless of the feature flags.
            this.LoadPageLabelingRanges();
            this.LoadDocumentActions();
            this.LoadOutputIntents();
            this.LoadOptionalContentProperties();
            LoadInformationAndMetadata();

            PdfCosDictionary documentSecurityStoreDict = pdfFile.Catalog[PdfNames.DSS] as PdfCosDictionary;

            if (documentSecurityStoreDict != null)
            {
                documentSecurityStore = new PdfDocumentSecurityStore(documentSecurityStoreDict);
            }

            // Cleared after all loading steps, so edits made while loading, such as the outline
            // placeholder or the empty AF array, do not count as changes.
            pdfFile.Catalog.IsModified = false;

            this.objectCount = 1;

            if (this.openFeatures != null)
            {
                // Incremental writes continue numbering after the objects already in the file.
                this.objectCount = pdfFile.Reader.XrefSize;
            }

            if (pdfFile.Reader != null)
            {
                // Sized to the reader's cross-reference entries so each slot lines up with its
                // object number.
                this.loadedObjects = new PdfCosObject[pdfFile.Reader.XrefEntries.Length];

                for (int i = 0; i < this.loadedObjects.Length; i++)
                {
                    if (pdfFile.Reader.XrefEntries[i] != null)
                    {
                        this.loadedObjects[i] = pdfFile.Reader.XrefEntries[i].StreamReference;
                    }
                }
            }
        }

        /// <summary>
        /// Only the catalog's Extensions/ADBE dictionary is read. Any other extension entries are
        /// ignored here.
        /// </summary>
        private void LoadVersionExtension()
        {
            PdfCosDictionary extensionDict = PdfFile.Catalog[PdfNames.Extensions] as PdfCosDictionary;

            if (extensionDict != null)
            {
                PdfCosDictionary extensionDictPdf32000 = extensionDict[PdfNames.ADBE] as PdfCosDictionary;

                if (extensionDictPdf32000 != null)
                {
                    this.versionExtension = new PdfVersionExtension(extensionDictPdf32000);
                }
            }
        }

        /// <summary>
        /// Loads each page's annotations and binds link destinations that name a page dictionary to
        /// the matching page object. A link's GoTo action with a non-named destination is handled
        /// first, and the link is then skipped. Otherwise the link's own direct destination is
        /// bound. A page dictionary not found in Pages leaves the destination unchanged.
        /// </summary>
        private void BindLinkDestinations()
        {
            for (int i = 0; i < this.pages.Count; i++)
            {
                this.pages[i].LoadAnnotations();

                PdfAnnotationCollection annotationsList = pages[i].Annotations;

                for (int j = 0; j < annotationsList.Count; j++)
                {
                    PdfLinkAnnotation link = annotationsList[j] as PdfLinkAnnotation;

                    if (link != null)
                    {
                        PdfGoToAction gotoAction = link.Action as PdfGoToAction;

                        if (gotoAction != null)
                        {
                            if (gotoAction.Destination != null)
                            {
                                if (gotoAction.Destination.Type != PdfDestinationType.NamedDestination)
                                {
                                    // The first item of a destination array is the target page.
                                    // When it is a dictionary, its index in Pages selects the page
                                    // object.
                                    PdfCosDictionary pageDict = gotoAction.Destination.CosArray[0] as PdfCosDictionary;

                                    if (pageDict != null)
                                    {
                                        int idx = this.Pages.IndexOf(pageDict);

                                        if ((idx != -1) && (idx < this.Pages.Count))
                                        {
                                            (gotoAction.Destination as PdfPageDirectDestination).Page = this.Pages[idx];
                                        }
                                    }

                                    // Skips the link's own destination once its action has been
                                    // handled.
                                    continue;
                                }
                            }
                        }

                        PdfPageDirectDestination pdd = link.Destination as PdfPageDirectDestination;

                        if (pdd != null)
                        {
                            PdfCosDictionary pageDict = pdd.CosArray[0] as PdfCosDictionary;

                            if (pageDict != null)
                            {
                                int idx = this.Pages.IndexOf(pageDict);

                                if (idx != -1)
                                {
                                    if (idx < this.Pages.Count)
                                    {
                                        pdd.Page = this.Pages[idx];
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the outline collection and fills it from the catalog's Outlines dictionary. When
        /// the catalog has none, an empty Outlines dictionary with a Count of 0 and the marker key
        /// is put into the catalog. RemoveOutlineMarker drops that dictionary again on save if the
        /// outline is still empty.
        /// </summary>
        private void LoadOutline()
        {
            this.outline = new PdfOutlineItemCollection(null);
            this.outline.Document = this;

            PdfCosDictionary outlineDict = PdfFile.Catalog[PdfNames.Outlines] as PdfCosDictionary;

            if (outlineDict != null)
            {
                PdfCosDictionary nodeDict = outlineDict[PdfNames.First] as PdfCosDictionary;

                // Shared by the whole recursion, so a dictionary reached again through First links
                // is not loaded twice.
                Dictionary<PdfCosDictionary, PdfCosDictionary> outlineSet = new Dictionary<PdfCosDictionary, PdfCosDictionary>();

                this.LoadOutlineItems(nodeDict, this.outline, outlineSet);

                // The flag is cleared after loading so reading the outline does not count as a
                // change to it.
                outlineDict.IsModified = false;
            }
            else
            {
                outlineDict = new PdfCosDictionaryContainer();

                outlineDict[PdfNames.Type] = PdfNames.Outlines;
                outlineDict[PdfNames.Count] = new PdfCosNumber(0);
                outlineDict["/Source:MIVOZA.Pdf"] = new PdfCosBoolean(true);

                outlineDict.IsModified = false;

                PdfFile.Catalog[PdfNames.Outlines] = outlineDict;
            }
        }

        /// <summary>
        /// Walks one sibling chain through Next links starting at itemDict, adding an item per
        /// dictionary and recursing into each item's First chain. The chain head is recorded in
        /// visitedItems, shared by all levels, and later siblings in queueingTable, which belongs
        /// to this chain. Reaching a dictionary already in either stops the walk, so cyclic links
        /// can't loop forever. For the chain A→B→A, items A and B are added and the walk stops at
        /// the second A.
        /// </summary>
        private void LoadOutlineItems(PdfCosDictionary itemDict, PdfOutlineItemCollection items, Dictionary<PdfCosDictionary, PdfCosDictionary> visitedItems)
        {
            if (itemDict != null)
            {
                if (visitedItems.ContainsKey(itemDict))
                {
                    return;
                }
                else
                {
                    visitedItems[itemDict] = itemDict;
                }
            }

            Dictionary<PdfCosDictionary, PdfCosDictionary> queueingTable = new Dictionary<PdfCosDictionary, PdfCosDictionary>();

            // Set while items are added in bulk, and cleared once the chain has been read.
            items.ItemsCountChanging = true;

            while (itemDict != null)
            {
                PdfCosDictionary nextItemDict = itemDict[PdfNames.Next] as PdfCosDictionary;

                PdfOutlineItem f = new PdfOutlineItem(itemDict);
                items.Add(f);

                if (items.Parent != null)
                {
                    // The parent's dictionary flag is cleared after each add so that loading
                    // leaves it unmodified.
                    items.Parent.Dictionary.IsModified = false;
                }

                // A direct destination, or else a GoTo action's direct destination, is bound to
                // the page whose ContentStreamContainer is that same dictionary object. With no
                // match, Page stays unset.
                PdfPageDirectDestination pdd = f.Destination as PdfPageDirectDestination;

                if (pdd != null)
                {
                    PdfCosDictionary pageDict = pdd.CosArray[0] as PdfCosDictionary;

                    if (pageDict != null)
                    {
                        for (int k = 0; k < this.Pages.Count; k++)
                        {
                            if (pageDict == this.Pages[k].ContentStreamContainer)
                            {
                                pdd.Page = this.Pages[k];
                                break;
                            }
                        }
                    }
                }
                else
                {
                    PdfGoToAction gotoAction = f.Action as PdfGoToAction;

                    if (gotoAction != null)
                    {
                        pdd = gotoAction.Destination as PdfPageDirectDestination;

                        if (pdd != null)
                        {
                            PdfCosDictionary pageDict = pdd.CosArray[0] as PdfCosDictionary;

                            if (pageDict != null)
                            {
                                for (int k = 0; k < this.Pages.Count; k++)
                                {
                                    if (pageDict == this.Pages[k].ContentStreamContainer)
                                    {
                                        pdd.Page = this.Pages[k];
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // Children are loaded before moving on, so each item's Items collection is
                // complete before its next sibling is added.
                this.LoadOutlineItems(itemDict[PdfNames.First] as PdfCosDictionary, f.Items, visitedItems);

                itemDict = nextItemDict;

                // Cleared after the children are loaded, so the additions above don't leave this
                // item marked as modified.
                f.Dictionary.IsModified = false;

                if (itemDict != null)
                {
                    if (visitedItems.ContainsKey(itemDict) || queueingTable.ContainsKey(itemDict))
                    {
                        return;
                    }
                    else
                    {
                        queueingTable[itemDict] = itemDict;
                    }
                }
            }

            items.ItemsCountChanging = false;

            if (itemDict != null)
            {
                bool bla = visitedItems.Remove(itemDict);
            }
        }

        /// <summary>
        /// Builds the form over the catalog and then loads its fields. It runs after the page
        /// collection exists.
        /// </summary>
        private void LoadForm(PdfCosDictionary catalog)
        {
            this.form = new PdfForm(this, catalog);

            this.form.LoadFields();
        }

        /// <summary>
        /// Reads the open action and the five document-level additional actions from the catalog.
        /// Entries that are missing or not dictionaries leave their fields null.
        /// </summary>
        private void LoadDocumentActions()
        {
            PdfCosDictionary openActionDict = PdfFile.Catalog[PdfNames.OpenAction] as PdfCosDictionary;

            if (openActionDict != null)
            {
                this.openAction = PdfAction.CreateAction(openActionDict);
            }

            PdfCosDictionary addDict = PdfFile.Catalog[PdfNames.AA] as PdfCosDictionary;

            if (addDict != null)
            {
                PdfCosDictionary wcDict = addDict[PdfNames.WC] as PdfCosDictionary;

                if (wcDict != null)
                {
                    this.willCloseAction = PdfAction.CreateAction(wcDict) as PdfJavaScriptAction;
                }

                PdfCosDictionary wsDict = addDict[PdfNames.WS] as PdfCosDictionary;

                if (wsDict != null)
                {
                    this.willSaveAction = PdfAction.CreateAction(wsDict) as PdfJavaScriptAction;
                }

                PdfCosDictionary dsDict = addDict[PdfNames.DS] as PdfCosDictionary;

                if (dsDict != null)
                {
                    this.didSaveAction = PdfAction.CreateAction(dsDict) as PdfJavaScriptAction;
                }

                PdfCosDictionary wpDict = addDict[PdfNames.WP] as PdfCosDictionary;

                if (wpDict != null)
                {
                    this.willPrintAction = PdfAction.CreateAction(wpDict) as PdfJavaScriptAction;
                }

                PdfCosDictionary dpDict = addDict[PdfNames.DP] as PdfCosDictionary;

                if (dpDict != null)
                {
                    this.didPrintAction = PdfAction.CreateAction(dpDict) as PdfJavaScriptAction;
                }
            }
        }

        /// <summary>
        /// Wraps the Info dictionary, viewer preferences and the XMP Metadata stream when each is
        /// present. The metadata is taken only when the Metadata entry is a stream.
        /// </summary>
        private void LoadInformationAndMetadata()
        {
            if (PdfFile.Info != null)
            {
                this.documentInformation = new PdfDocumentInformation(PdfFile.Info);
            }

            PdfCosDictionary viewerPreferencesDict = PdfFile.Catalog[PdfNames.ViewerPreferences] as PdfCosDictionary;

            if (viewerPreferencesDict != null)
            {
                this.viewerPreferences = new PdfViewerPreferences(viewerPreferencesDict);
            }

            PdfCosStream metadataStream = PdfFile.Catalog[PdfNames.Metadata] as PdfCosStream;

            if (metadataStream != null)
            {
                this.xmpMetadata = new PdfXmpMetadata(metadataStream);
            }
        }

        /// <summary>
        /// The collection reads its blocks directly from the catalog.
        /// </summary>
        private void LoadJavaScriptBlocks()
        {
            this.javaScriptBlocks = new PdfJavaScriptBlockCollection(pdfFile.Catalog);
        }

        /// <summary>
        /// Loads the catalog's named destinations and binds each direct destination to a page. The
        /// page dictionary's loaded object number is looked up through the reader's page index, and
        /// a negative result leaves the destination unbound. This needs a reader and a page
        /// collection whenever a direct destination with a page dictionary is present.
        /// </summary>
        private void LoadNamedDestinations()
        {
            this.namedDestinations = new PdfNamedDestinationCollection(pdfFile.Catalog, false);

            for (int i = 0; i < this.namedDestinations.Count; i++)
            {
                PdfPageDirectDestination dest = this.namedDestinations[i].Destination as PdfPageDirectDestination;

                if (dest != null)
                {
                    PdfCosDictionaryContainer pageDict = dest.CosArray[0] as PdfCosDictionaryContainer;

                    if (pageDict != null)
                    {
                        int idx = pdfFile.Reader.GetPageIndex(pageDict.LoadedNumber);

                        if (idx >= 0)
                        {
                            dest.Page = this.Pages[idx];
                        }
                    }
                }
            }
        }

        private void LoadFileAttachments()
        {
            // An empty AF array is placed in the catalog when attachments are loaded and the
            // file has no AF yet.
            if (pdfFile.Catalog["/AF"] == null)
            {
                pdfFile.Catalog["/AF"] = new PdfCosArray();
            }

            // The collection reads its entries from the catalog after AF has been ensured above.
            this.fileAttachments = new PdfDocumentFileAttachmentCollection(pdfFile.Catalog);
        }

        /// <summary>
        /// Output intents are wrapped only when the catalog's OutputIntents entry is an array.
        /// </summary>
        private void LoadOutputIntents()
        {
            PdfCosArray outputIntentsDictArray = PdfFile.Catalog[PdfNames.OutputIntents] as PdfCosArray;

            if (outputIntentsDictArray != null)
            {
                this.outputIntents = new PdfOutputIntentCollection(outputIntentsDictArray);
            }
        }

        /// <summary>
        /// Wraps the catalog's OCProperties. Then, for each page whose own dictionary has a
        /// Resources dictionary with Properties, it adds to that page's group list every property
        /// dictionary whose Type is /OCG and that maps to a known group. Entries without a matching
        /// group are skipped.
        /// </summary>
        private void LoadOptionalContentProperties()
        {
            PdfCosDictionary optionalContentPropertiesDict = pdfFile.Catalog[PdfNames.OCProperties] as PdfCosDictionary;

            if (optionalContentPropertiesDict != null)
            {
                this.optionalContentProperties = new PdfOptionalContentProperties(optionalContentPropertiesDict);

                for (int i = 0; i < this.pages.Count; i++)
                {
                    PdfCosDictionary resourcesDict = this.pages[i].CosDictionary[PdfNames.Resources] as PdfCosDictionary;

                    if (resourcesDict != null)
                    {
                        PdfCosDictionary propertiesDict = resourcesDict[PdfNames.Properties] as PdfCosDictionary;

                        if (propertiesDict != null)
                        {
                            // The page's group list is opened for additions only while this loop
                            // adds the groups found in resources, and closed again right after.
                            this.pages[i].OptionalContentGroups.AllowModification = true;

                            foreach (String optionalContentName in propertiesDict.Keys)
                            {
                                PdfCosDictionary optionalContentGroupDict = propertiesDict[optionalContentName] as PdfCosDictionary;

                                if (optionalContentGroupDict != null)
                                {
                                    if (optionalContentGroupDict.GetKeyValueAsString(PdfNames.Type, "") == "/OCG")
                                    {
                                        PdfOptionalContentGroup grp = this.optionalContentProperties.OptionalContentGroupList.GetOptionalContentGroupForCosObject(optionalContentGroupDict);

                                        if (grp != null)
                                        {
                                            this.pages[i].OptionalContentGroups.Add(grp);
                                        }
                                    }
                                }
                            }

                            this.pages[i].OptionalContentGroups.AllowModification = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Always created, even when the catalog has no PageLabels, so UpdatePageLabels can read
        /// its Count on save.
        /// </summary>
        private void LoadPageLabelingRanges()
        {
            this.pageLabelingRanges = new PdfPageLabelingRangeCollection(pdfFile.Catalog);
        }

        #endregion


    }
}
