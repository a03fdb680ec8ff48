/*
 * Models named document-level JavaScript. Each PdfJavaScriptBlock owns a /S /JavaScript dictionary
 * whose /JS stream receives the script text, encoded as WinAnsi and deflated when long. The
 * collection flattens the /Names /JavaScript name tree into one array of name/dictionary pairs and
 * wraps each pair in a block. Its insert, set, remove and clear overrides keep block i at slots 2i
 * and 2i+1. Sort reorders the blocks by name through the indexer, so the pair array follows.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf
{
    public class PdfJavaScriptBlock
    {
        PdfCosDictionary jsDictionary;
        PdfCosString name;

        /// <summary>
        /// Every block starts with its own dictionary, holding an empty /JS stream, and an empty
        /// name. The loading constructor then adjusts these.
        /// </summary>
        public PdfJavaScriptBlock()
        {
            PdfCosStream jsStream = new PdfCosStream();

            this.jsDictionary = new PdfCosDictionaryContainer();
            this.jsDictionary[PdfNames.S] = PdfNames.JavaScript;
            this.jsDictionary[PdfNames.JS] = jsStream;

            this.name = new PdfCosString();
        }

        /// <summary>
        /// Runs the default constructor first, so the block keeps its own new dictionary and only
        /// the /JS value comes from the loaded one. A missing /JS gets a fresh stream. A string
        /// script is moved into a new stream, which is also written back into the loaded
        /// dictionary. Any other value is shared as it is.
        /// </summary>
        internal PdfJavaScriptBlock(PdfCosDictionary jsDictionary) : this()
        {
            PdfCosObject o = jsDictionary[PdfNames.JS];
            if (o == null)
            {
                o = new PdfCosStream();
                this.jsDictionary[PdfNames.JS] = o;
            }
            else
            {
                PdfCosString jsText = o as PdfCosString;
                if (jsText != null)
                {
                    // The new stream must be under /JS before SourceCode runs, because that setter
                    // writes into whatever stream /JS holds.
                    o = new PdfCosStream();
                    this.jsDictionary[PdfNames.JS] = o;
                    jsDictionary[PdfNames.JS] = o;
                    this.SourceCode = jsText.Value;
                }
                else
                {
                    this.jsDictionary[PdfNames.JS] = o;
                }
            }
        }

        internal PdfCosDictionary JSDictionary
        {
            get
            {
                return this.jsDictionary;
            }
        }

        internal PdfCosString NameObject
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public string Name
        {
            get
            {
                return this.name.Value;
            }
            set
            {
                // Empty strings are rejected as well as null.
                if (string.IsNullOrEmpty(value))
                    throw new System.ArgumentNullException("Name");

                this.name.Value = value;
            }
        }

        public string SourceCode
        {
            set
            {
                if (value == null)
                    throw new System.ArgumentNullException("Script", "script cannot be null.");

                byte[] buffer = WinAnsiTableEncoding.Instance.GetBytes(value);

                PdfBlockStream m = new PdfBlockStream();
                m.Write(buffer, 0, buffer.Length);
                buffer = null;

                PdfCosStream jsStream = this.jsDictionary[PdfNames.JS] as PdfCosStream;

                // Only scripts over 32 bytes, or streams that already declare a filter, are compressed;
                // for other short ones the filter overhead outweighs the gain, and /Filter is set to match.
                if (m.Length > 32 || jsStream[PdfNames.Filter] != null)
                {
                    // A 40-byte script reaches this branch and its deflated copy replaces the raw
                    // buffer. A 10-byte script written to a fresh stream skips the branch and is
                    // stored uncompressed.
                    m = StreamFilters.Deflate(m);

                    jsStream[PdfNames.Filter] = PdfNames.FlateDecode;
                }

                // The stream's contents are replaced, not appended to.
                jsStream.InternalStream = m;
            }
        }
    }

    public class PdfJavaScriptBlockCollection : System.Collections.ObjectModel.Collection<PdfJavaScriptBlock>
    {
        private PdfCosArray namesArray;

        internal PdfJavaScriptBlockCollection(PdfCosDictionary root)
        {
            PdfCosDictionary names = root[PdfNames.Names] as PdfCosDictionary;
            if (names != null)
            {
                PdfCosDictionary namesDictionary = names[PdfNames.JavaScript] as PdfCosDictionary;
                if (namesDictionary != null)
                {
                    this.namesArray = this.ToArray(namesDictionary);
                }
            }

            // With no /Names or /JavaScript dictionary, an empty array is left for later inserts.
            if (this.namesArray == null)
                this.namesArray = new PdfCosArray();

            int elementCount = this.namesArray.Length;
            for (int i = 0; i < elementCount; i += 2)
            {
                PdfCosString name = this.namesArray[i] as PdfCosString;
                PdfCosDictionary jsDictionary = this.namesArray[i + 1] as PdfCosDictionary;

                PdfJavaScriptBlock jsBlock = new PdfJavaScriptBlock(jsDictionary);
                jsBlock.NameObject = name;

                // base.InsertItem adds the loaded block without writing its pair into namesArray a
                // second time.
                base.InsertItem(i / 2, jsBlock);
            }
        }

        internal PdfCosArray NamesArray
        {
            get
            {
                return this.namesArray;
            }
        }

        private PdfCosArray ToArray(PdfCosDictionary dictionary)
        {
            PdfCosArray newArray = new PdfCosArray();
            this.FlattenNameTree(newArray, dictionary);
            return newArray;
        }

        /// <summary>
        /// Reads Length / 2 pairs, so a trailing odd element is ignored; a length of 5 gives 2
        /// pairs. A pair is kept only when both the name and the dictionary have the expected
        /// types. The method then recurses into each /Kids entry, so a node's pairs come before its
        /// kids' pairs.
        /// </summary>
        private void FlattenNameTree(PdfCosArray root, PdfCosDictionary dictionary)
        {
            PdfCosArray names = dictionary[PdfNames.Names] as PdfCosArray;
            if (names != null)
            {
                int nameCount = names.Length / 2;
                for (int i = 0; i < nameCount; i++)
                {
                    PdfCosString name = names[2 * i] as PdfCosString;
                    PdfCosDictionary jsDictionary = names[2 * i + 1] as PdfCosDictionary;
                    if (name != null && jsDictionary != null)
                    {
                        root.Add(name);
                        root.Add(jsDictionary);
                    }
                }
            }

            PdfCosArray kids = dictionary[PdfNames.Kids] as PdfCosArray;
            if (kids != null)
            {
                int kidsCount = kids.Length;
                for (int i = 0; i < kidsCount; i++)
                {
                    PdfCosDictionary kid = kids[i] as PdfCosDictionary;
                    this.FlattenNameTree(root, kid);
                }
            }
        }

        /// <summary>
        /// A block already in the collection is ignored. An unnamed block gets a generated key (the
        /// tick count followed by the new Count), which is stored only in namesArray. The block's
        /// own Name stays empty, so the name indexer and Sort still see an empty name.
        /// </summary>
        protected override void InsertItem(int index, PdfJavaScriptBlock newItem)
        {
            if (this.IndexOf(newItem) == -1)
            {
                base.InsertItem(index, newItem);

                if (string.IsNullOrEmpty(newItem.Name))
                    this.namesArray.Insert(index * 2, new PdfCosString(System.DateTime.Now.Ticks.ToString() + this.Count.ToString()));
                else
                    this.namesArray.Insert(index * 2, newItem.NameObject);

                this.namesArray.Insert(index * 2 + 1, newItem.JSDictionary);
            }
        }

        /// <summary>
        /// Overwrites both slots of the pair at 2 * index. Sort's swaps pass through here.
        /// </summary>
        protected override void SetItem(int index, PdfJavaScriptBlock newItem)
        {
            base.SetItem(index, newItem);

            this.namesArray[index * 2] = newItem.NameObject;
            this.namesArray[index * 2 + 1] = newItem.JSDictionary;
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);

            // Removing the dictionary slot first keeps the name slot at 2 * index.
            this.namesArray.RemoveAt(index * 2 + 1);
            this.namesArray.RemoveAt(index * 2);
        }

        protected override void ClearItems()
        {
            this.namesArray.Clear();

            base.ClearItems();
        }

        /// <summary>
        /// Orders blocks by Name using string.CompareTo, which is culture-sensitive, unlike the
        /// ordinal order used for attachments. Passes repeat until one makes no swap. An empty or
        /// one-item collection finishes after a single pass.
        /// </summary>
        internal void Sort()
        {
            //bubble sort
            bool hasCompleted = false;

            while (!hasCompleted)
            {
                hasCompleted = true;

                for (int i = 0; i < (this.Count - 1); i++)
                {
                    if (this[i].Name.CompareTo(this[i + 1].Name) > 0)
                    {
                        PdfJavaScriptBlock tmp = this[i];
                        this[i] = this[i + 1];
                        this[i + 1] = tmp;
                        hasCompleted = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first block whose Name is ordinally equal to the argument, or null when none
        /// matches.
        /// </summary>
        public PdfJavaScriptBlock this[string name]
        {
            get
            {
                PdfJavaScriptBlock result = null;

                int elementCount = this.Count;
                for (int i = 0; i < elementCount; i++)
                {
                    if (this[i].Name == name)
                    {
                        result = this[i];
                        break;
                    }
                }

                return result;
            }
        }
    }    
}
