/*
 * Loads embedded-file attachments from the /Names /EmbeddedFiles name tree and keeps later edits
 * mirrored into COS objects. The constructor flattens the tree into one array of name/dictionary
 * pairs and wraps each pair in a PdfDocumentFileAttachment. The insert, set, remove and clear
 * overrides keep item i at pair slots 2i and 2i+1. When the root has an /AF array, they also keep
 * that array in step. Sort and the name indexer work on each item's NameObject.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf
{
    public class PdfDocumentFileAttachment
    {
        PdfFileSpecification fileSpecification;
        PdfCosString name;

        /// <summary>
        /// The name starts as an empty string. The collection then replaces it with the name read
        /// from the tree, or fills it in on insert.
        /// </summary>
        internal PdfDocumentFileAttachment(PdfCosDictionary fileSpecificationDictionary)
        {
            name = new PdfCosString();

            this.fileSpecification = new PdfFileSpecification(fileSpecificationDictionary); 
        }

        internal PdfFileSpecification FilespecificationObject
        {
            get
            {
                return fileSpecification;
            }
        }

        internal PdfCosString NameObject
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public System.DateTime CreationDate
        {
            // Creates each missing level in turn (specification, embedded-files entry, stream), so
            // a date can be set on an attachment that has no embedded stream yet. ModifyDate below
            // follows the same steps.
            set
            {
                if (fileSpecification == null)
                    fileSpecification = new PdfFileSpecification();

                if (fileSpecification.EmbededFileStream == null)
                    fileSpecification.EmbededFileStream = new PdfEmbeddedFilesDictionary();

                if (fileSpecification.EmbededFileStream.Stream == null)
                    fileSpecification.EmbededFileStream.Stream = new PdfEmbeddedFileStream();

                fileSpecification.EmbededFileStream.Stream.CreationDate = value;
            }
        }

        public System.DateTime ModifyDate
        {
            set
            {
                if (fileSpecification == null)
                    fileSpecification = new PdfFileSpecification();

                if (fileSpecification.EmbededFileStream == null)
                    fileSpecification.EmbededFileStream = new PdfEmbeddedFilesDictionary();

                if (fileSpecification.EmbededFileStream.Stream == null)
                    fileSpecification.EmbededFileStream.Stream = new PdfEmbeddedFileStream();

                fileSpecification.EmbededFileStream.Stream.ModifyDate = value;
            }
        }
    }

    public class PdfDocumentFileAttachmentCollection : Collection<PdfDocumentFileAttachment>
    {
        PdfCosArray afObject;
        PdfCosArray namesArray;

        internal PdfDocumentFileAttachmentCollection(PdfCosDictionary root)
        {
            PdfCosDictionary names = root[PdfNames.Names] as PdfCosDictionary;
            if (names != null)
            {
                PdfCosDictionary embeddedFilesDictionary = names[PdfNames.EmbeddedFiles] as PdfCosDictionary;
                if (embeddedFilesDictionary != null)
                {
                    this.namesArray = this.ToArray(embeddedFilesDictionary);
                }
            }

            // With no /Names or /EmbeddedFiles dictionary, the collection starts empty but still
            // has an array for later inserts.
            if (this.namesArray == null)
                this.namesArray = new PdfCosArray();

            // /AF is optional. If it is missing or not an array, afObject stays null and all /AF
            // upkeep below is skipped.
            this.afObject = root["/AF"] as PdfCosArray;

            // FlattenNameTree appends only whole pairs, so the length is even and i + 1 is always
            // in range.
            int len = this.namesArray.Length;

            // Items are added through base.InsertItem so loading does not insert the same pairs
            // into namesArray a second time.
            for (int i = 0; i < len; i += 2)
            {
                PdfCosString nameString = this.namesArray[i] as PdfCosString;
                PdfCosDictionary fileSpecificationDictionary = this.namesArray[i + 1] as PdfCosDictionary;

                PdfDocumentFileAttachment attachment = new PdfDocumentFileAttachment(fileSpecificationDictionary);
                attachment.NameObject = nameString;

                base.InsertItem(i / 2, attachment);
            }
        }

        internal PdfCosArray NamesArray
        {
            get
            {
                return this.namesArray;
            }
        }

        PdfCosArray ToArray(PdfCosDictionary dictionary)
        {
            PdfCosArray newArray = new PdfCosArray();
            this.FlattenNameTree(newArray, dictionary);
            return newArray;
        }

        /// <summary>
        /// Appends this node's /Names pairs whose second element is a dictionary, then recurses
        /// into each /Kids entry. As a result, a node's own pairs come before those of its kids.
        /// </summary>
        void FlattenNameTree(PdfCosArray root, PdfCosDictionary dictionary)
        {
            PdfCosArray names = dictionary[PdfNames.Names] as PdfCosArray;
            if (names != null)
            {
                int len = names.Length;
                for (int i = 0; i < len; i += 2)
                {
                    PdfCosString nameString = names[i] as PdfCosString;
                    PdfCosDictionary fileSpecificationDictionary = names[i + 1] as PdfCosDictionary;

                    if (fileSpecificationDictionary != null)
                    {
                        root.Add(nameString);
                        root.Add(fileSpecificationDictionary);
                    }
                }
            }

            PdfCosArray kids = dictionary[PdfNames.Kids] as PdfCosArray;
            if (kids != null)
            {
                int len = kids.Length;
                for (int i = 0; i < len; i++)
                {
                    PdfCosDictionary kid = kids[i] as PdfCosDictionary;
                    this.FlattenNameTree(root, kid);
                }
            }
        }

        /// <summary>
        /// An attachment object already in the collection is ignored, so adding it twice leaves one
        /// pair. An empty name is replaced on the item itself by the tick count followed by the new
        /// Count. For example, with 500 ticks and Count 3 after the base insert, the name is
        /// "5003".
        /// </summary>
        protected override void InsertItem(int index, PdfDocumentFileAttachment newItem)
        {
            if (this.IndexOf(newItem) == -1)
            {
                base.InsertItem(index, newItem);

                if (string.IsNullOrEmpty(newItem.NameObject.Value))
                    newItem.NameObject.Value = System.DateTime.Now.Ticks.ToString() + this.Count.ToString();

                // Inserting at 2 * index keeps the pair aligned with the item's position. The
                // dictionary is added to /AF only if it is not already listed there.
                this.namesArray.Insert(index * 2, newItem.NameObject);
                this.namesArray.Insert(index * 2 + 1, newItem.FilespecificationObject.FilespecificationDictionary);

                if (this.afObject != null)
                {
                    if (this.afObject.IndexOf(newItem.FilespecificationObject.FilespecificationDictionary) == -1)
                        this.afObject.Add(newItem.FilespecificationObject.FilespecificationDictionary);
                }
            }
        }

        /// <summary>
        /// Overwrites both pair slots in place. The outgoing item's dictionary stays in /AF, and
        /// the incoming one is added only if missing. Sort swaps items through this path.
        /// </summary>
        protected override void SetItem(int index, PdfDocumentFileAttachment newItem)
        {
            base.SetItem(index, newItem);

            this.namesArray[index * 2] = newItem.NameObject;
            this.namesArray[index * 2 + 1] = newItem.FilespecificationObject.FilespecificationDictionary;

            if (this.afObject != null)
            {
                if (this.afObject.IndexOf(newItem.FilespecificationObject.FilespecificationDictionary) == -1)
                    this.afObject.Add(newItem.FilespecificationObject.FilespecificationDictionary);
            }
        }

        protected override void RemoveItem(int index)
        {
            // The item is read before removal because the /AF cleanup below needs its dictionary.
            PdfDocumentFileAttachment item = this[index];

            base.RemoveItem(index);

            // The dictionary slot is removed first so the name slot stays at 2 * index. For index
            // 1, element 3 is removed, then element 2.
            this.namesArray.RemoveAt(index * 2 + 1);
            this.namesArray.RemoveAt(index * 2);

            if (this.afObject != null)
            {
                if (this.afObject.IndexOf(item.FilespecificationObject.FilespecificationDictionary) != -1)
                    this.afObject.Remove(item.FilespecificationObject.FilespecificationDictionary);
            }
        }

        protected override void ClearItems()
        {
            // This empties the whole /AF array, including entries that were not added through this
            // collection.
            this.namesArray.Clear();

            if (this.afObject != null)
                this.afObject.Clear();

            base.ClearItems();
        }

        /// <summary>
        /// First round-trips every name through the WinAnsi table, so names are compared in the
        /// form that encoding yields. Then it swaps neighbours by ordinal order until a pass makes
        /// no swap. Each swap goes through the indexer and SetItem, so namesArray moves with the
        /// items. For names "b", "a", pass one swaps them and pass two finds nothing to swap.
        /// </summary>
        internal void Sort()
        {
            //bubble sort
            bool hasCompleted = false;

            WinAnsiTableEncoding cc = WinAnsiTableEncoding.Instance;
            for (int i = 0; i < this.Count; i++)
            {
                this[i].NameObject.Value = cc.GetString(cc.GetBytes(this[i].NameObject.Value));
            }

            while (!hasCompleted)
            {
                hasCompleted = true;

                for (int i = 0; i < (this.Count - 1); i++)
                {
                    if (string.CompareOrdinal(this[i].NameObject.Value, this[i + 1].NameObject.Value) > 0)
                    {
                        PdfDocumentFileAttachment tmp = this[i];
                        this[i] = this[i + 1];
                        this[i + 1] = tmp;
                        hasCompleted = false;
                    }
                }
            }
        }

        /// <summary>
        /// Searches linearly with an ordinal match on the stored name and returns the first hit, or
        /// null when nothing matches.
        /// </summary>
        public PdfDocumentFileAttachment this[string name]
        {
            get
            {
                PdfDocumentFileAttachment attachment = null;
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].NameObject.Value == name)
                    {
                        attachment = this[i];
                        break;
                    }
                }

                return attachment;
            }
        }
    }
}
