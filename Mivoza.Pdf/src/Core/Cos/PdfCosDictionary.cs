/*
 * Stores a PDF dictionary as a map from PdfCosName keys to PdfCosObject values. String keys are
 * turned into names by PdfNames.GetMatchingName and then passed to the name-keyed indexer, which
 * stores, replaces or removes entries and marks the dictionary as modified. Typed getters return
 * the caller's default when a key is missing or holds another type. IsModified checks nested plain
 * dictionaries and arrays, and SetModifiedDeep pushes a flag down the graph. Save writes "<<",
 * each entry and ">>", writing indirect objects as "N 0 R" references.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// Represents the Cos dictionary.
    /// </summary>
    public class PdfCosDictionary : PdfCosObject
    {
        /// <summary>
        /// Remembers the hash of the last SetModifiedDeep pass, so a pass over a graph with cycles
        /// visits each dictionary only once.
        /// </summary>
        private int lastVisitHash;
        private bool isModified;
        
        /// <summary>
        /// Dictionary of key-value pairs.
        /// </summary>
        protected Dictionary<PdfCosName, PdfCosObject> items;

        /// <summary>
        /// Initializes a new instance of the PdfCosDictionary object.
        /// </summary>
        public PdfCosDictionary()
        {
            items = new Dictionary<PdfCosName, PdfCosObject>();
            // A new dictionary starts modified. One built from existing items starts unmodified.
            isModified = true;
            _objectType = PdfCosObjectType.Dictionary;
        }

        /// <summary>
        /// Initializes a new instance of the PdfCosDictionary object from the existing Dictionary object.
        /// </summary>
        /// <param name="items">Dictionary object containing PdfCosName and PdfCosObject key-value pairs.</param>
        internal PdfCosDictionary( Dictionary<PdfCosName, PdfCosObject> items )
        {
            // The given map is kept as it is, not copied, so this object shares it with whoever
            // passed it in. A null map becomes an empty one.
            this.items = items ?? new Dictionary<PdfCosName, PdfCosObject>();
            isModified = false;
            _objectType = PdfCosObjectType.Dictionary;
        }

        /// <summary>
        /// Gets or sets PdfCosObject value associated with the specific key.
        /// </summary>
        public PdfCosObject this[string key]
        {
            get
            {
                PdfCosName pdfCosName = PdfNames.GetMatchingName(key);
                return this[pdfCosName];
            }
            set
            {
                // Keys that already hold a value skip validation. Only a key being added is
                // checked.
                if (this[key] == null)
                {
                    ValidateKey(key);
                }

                PdfCosName pdfName = PdfNames.GetMatchingName(key);
                this[pdfName] = value;
            }
        }

        private void ValidateKey( string key )
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("Dictionary key cannot be null or empty.");
            }

            // The key needs a leading "/" and at least one more character: "/" alone is rejected
            // and "/Type" passes.
            if (!key.StartsWith("/") || key.Length == 1)
            {
                throw new ArgumentException("Dictionary key must start with /.");
            }
        }

        internal byte[] GetKeyValueAsBytes( string key, byte[] defaultValue )
        {
            PdfCosString pdfCosString = this[key] as PdfCosString;

            return pdfCosString != null ? pdfCosString.BinaryValue : defaultValue;
        }

        internal PdfCosArray GetKeyValueAsArray( string key, PdfCosArray defaultValue )
        {
            PdfCosArray pdfCosArray = this[key] as PdfCosArray;
            return pdfCosArray != null ? pdfCosArray : defaultValue;
        }

        internal PdfCosDictionaryContainer GetKeyValueAsContainer( string key, PdfCosDictionaryContainer defaultValue )
        {
            PdfCosDictionaryContainer pdfCosDictionary = this[key] as PdfCosDictionaryContainer;
            return pdfCosDictionary != null ? pdfCosDictionary : defaultValue;
        }

        internal double GetKeyValueAsDouble( string key, double defaultValue )
        {
            PdfCosNumber pdfCosNumber = this[key] as PdfCosNumber;
            return pdfCosNumber != null ? pdfCosNumber.Value : defaultValue;
        }

        internal int GetKeyValueAsInt( string key, int defaultValue )
        {
            PdfCosNumber pdfCosNumber = this[key] as PdfCosNumber;
            // The cast drops any fractional part, so 3.9 gives 3 and -2.5 gives -2.
            return pdfCosNumber != null ? (int)pdfCosNumber.Value : defaultValue;
        }

        internal int GetKeyValueAsInt( PdfCosName key, int defaultValue )
        {
            PdfCosNumber pdfCosNumber = this[key] as PdfCosNumber;
            return pdfCosNumber != null ? (int)pdfCosNumber.Value : defaultValue;
        }

        internal string GetKeyValueAsString( string key, string defaultValue )
        {
            PdfCosObject pdfCosObject = this[key];
            // Any value type is accepted here, not only strings, so a name entry yields its
            // "/Name" text and a null object yields "null".
            return pdfCosObject != null ? pdfCosObject.ToString() : defaultValue;
        }

        /// <summary>
        /// Gets the PdfCosObject value associated with the specified key as string value.
        /// </summary>
        public string GetKeyValueAsString( PdfCosName key, string defaultValue )
        {
            PdfCosObject pdfCosName = this[key];
            return pdfCosName != null ? pdfCosName.ToString() : defaultValue;
        }

        internal bool GetKeyValueAsBool( string key, bool defaultValue )
        {
            PdfCosBoolean pdfCosBoolean = this[key] as PdfCosBoolean;
            return pdfCosBoolean != null ? pdfCosBoolean.Value : defaultValue;
        }

        internal void RemoveKey( string key )
        {
            // Unlike the indexer, removal validates the key even when it exists. Passing null to
            // the name indexer removes the entry, and the flag is set even when the key was
            // absent.
            ValidateKey(key);
            PdfCosName pdfKey = PdfNames.GetMatchingName(key);
            this[pdfKey] = null;
            isModified = true;
        }

        /// <summary>
        /// Gets the reference to PdfCosDictionary of the PdfCosContainer.
        /// </summary>
        /// <returns>Reference to PdfCosDictionary of the PdfCosContainer.</returns>
        internal PdfCosDictionaryContainer AsContainer()
        {
            // The container is built on this same items map, so entries changed through either
            // object show up in both.
            return new PdfCosDictionaryContainer(items);
        }

        /// <summary>
        /// Gets the reference to PdfCosDictionary of the PdfCosStream.
        /// </summary>
        /// <returns>Reference to PdfCosDictionary of the PdfCosStream.</returns>
        internal PdfCosStream AsStream()
        {
            return new PdfCosStream(items);
        }

        internal bool IsModified
        {
            get
            {
                // The object's own flag wins. Otherwise the answer comes from the direct children,
                // checked recursively.
                if (isModified)
                {
                    return isModified;
                }

                foreach (KeyValuePair<PdfCosName, PdfCosObject> keyValuePair in items)
                {
                    // Only values whose Type is Dictionary are checked. Containers report Cos and
                    // are skipped, because WriteEntries writes them as references rather than
                    // inline.
                    if (keyValuePair.Value is PdfCosDictionary pdfCosDictionary && pdfCosDictionary.Type == PdfCosObjectType.Dictionary)
                    {
                        if (!pdfCosDictionary.IsModified)
                        {
                            continue;
                        }

                        return pdfCosDictionary.IsModified;
                    }

                    if (keyValuePair.Value is PdfCosArray pdfCosArray && pdfCosArray.IsModified)
                    {
                        return pdfCosArray.IsModified;
                    }
                }

                return false;
            }
            set
            {
                isModified = value;
            }
        }

        internal Dictionary<PdfCosName, PdfCosObject> Items => items;

        /// <summary>
        /// Gets the number of key-value pairs in the PdfCosDictionary object.
        /// </summary>
        public int Count => items.Count;

        /// <summary>
        /// Gets the string array of all keys in the specific PdfCosDictionary object.
        /// </summary>
        public string[] Keys
        {
            get
            {
                // The array is sized by Count and filled in the map's enumeration order.
                string[] keys = new string[Count];

                int i = 0;
                foreach (KeyValuePair<PdfCosName, PdfCosObject> keyValuePair in items)
                {
                    keys[i] = keyValuePair.Key.Value;
                    i++;
                }

                return keys;
            }
        }

        /// <summary>
        /// Gets or sets PdfCosObject value associated with the specific key.
        /// </summary>
        public PdfCosObject this[PdfCosName key]
        {
            get
            {
                // A missing key returns null instead of throwing. The typed getters rely on this
                // to fall back to their defaults.
                if (items.ContainsKey(key))
                {
                    return items[key];
                }

                return null;
            }

            set
            {
                // Storing any non-null value marks the dictionary modified, even if the same value
                // was already there. A null value means remove.
                if (value != null)
                {
                    items[key] = value;
                    isModified = true;
                    return;
                }

                // Removing an absent key changes nothing and leaves the flag as it was.
                if (items.ContainsKey(key))
                {
                    items.Remove(key);
                    isModified = true;
                }
            }
        }

        /// <inheritdoc />
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("<<\n");

            foreach (KeyValuePair<PdfCosName, PdfCosObject> item in items)
            {
                // A container is shown as a reference with generation 0. It uses AssignedNumber,
                // or LoadedNumber while no number has been assigned: with Assigned 0 and Loaded
                // 12, a /Parent entry prints "/Parent 12 0 R".
                if (item.Value is PdfCosDictionaryContainer pdfCosContainer)
                {
                    _ = stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} 0 R\n", item.Key, pdfCosContainer.AssignedNumber == 0 ? pdfCosContainer.LoadedNumber : pdfCosContainer.AssignedNumber);

                    continue;
                }

                _ = stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} {1}\n", item.Key, item.Value.ToString());
            }

            stringBuilder.Append(">>");

            return stringBuilder.ToString();
        }

        internal void SetModifiedDeep( bool value, int hash )
        {
            // Each pass must use a new hash. Reaching a dictionary that already carries the hash
            // ends that branch, which stops endless loops on cyclic graphs. Because lastVisitHash
            // starts at 0, a hash of 0 returns at once on a dictionary never visited.
            if (lastVisitHash == hash)
            {
                return;
            }

            isModified = value;
            lastVisitHash = hash;

            foreach (KeyValuePair<PdfCosName, PdfCosObject> keyValuePair in items)
            {
                // Containers are PdfCosDictionary subclasses, so unlike IsModified this pass also
                // goes into them.
                if (keyValuePair.Value is PdfCosDictionary pdfCosDictionary)
                {
                    pdfCosDictionary.SetModifiedDeep(value, hash);
                    continue;
                }

                if (keyValuePair.Value is PdfCosArray pdfCosArray)
                {
                    pdfCosArray.SetModifiedDeep(value, hash);
                }
            }
        }

        /// <inheritdoc />
        internal override void Save( SaveContext saveContext, long objectNumber )
        {
            // The container's WriteNoCheck reaches this through base.Save, between its object
            // header and footer.
            WriteDictionary(saveContext, objectNumber);
        }

        internal void WriteDictionary( SaveContext saveContext, long objectNumber )
        {
            TokenWriter.WriteText(saveContext.OutputStream, "<<");
            WriteEntries(saveContext, objectNumber);
            TokenWriter.WriteText(saveContext.OutputStream, ">>");
        }

        internal void WriteEntries( SaveContext saveContext, long objectNumber )
        {
            foreach (KeyValuePair<PdfCosName, PdfCosObject> keyValuePair in items)
            {
                // The key is written escaped, and the single space byte (32) separates it from the
                // value.
                TokenWriter.WriteText(saveContext.OutputStream, SyntaxHelper.EscapeName(keyValuePair.Key.Value, true));
                saveContext.OutputStream.WriteByte(32);
                // Any IIndirectObject value is written as "Number 0 R", so its number must be
                // assigned before the save. Other values are written inline and receive the
                // enclosing objectNumber.
                if (keyValuePair.Value is IIndirectObject pdfCosContainer)
                {
                    TokenWriter.WriteIntegers(saveContext.OutputStream, pdfCosContainer.Number);
                    TokenWriter.WriteText(saveContext.OutputStream, "0 R");
                }
                else
                {
                    keyValuePair.Value.Save(saveContext, objectNumber);
                }
            }
        }
    }
}
