/*
 * Builds the list of named destinations from a document catalog, taking them either from a Dests
 * dictionary in the catalog or from the Dests name tree under Names. Either source is flattened
 * into destArray as alternating name and value entries, with each value turned into a dictionary
 * that a PdfNamedDestination wraps. The overridden insert, set, remove and clear methods address
 * item k's pair at slots 2k and 2k+1, so edits to the list are mirrored in destArray. When
 * isNameObject is true, a name-to-item map is also kept and serves the string indexer; otherwise
 * that indexer scans the list. Sort reorders the items through the indexer, so destArray follows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Destinations
{
	/// <summary>
	/// Represents a PDF named destination collection.
	/// </summary>
    public class PdfNamedDestinationCollection : Collection<PdfNamedDestination>
    {
        private Dictionary<string, PdfNamedDestination> destinations;
        private PdfCosArray destArray;

        /// <summary>
        /// Initializes a new instance of the PdfNamedDestinationCollection class.
        /// </summary>
        /// <param name="docCatalog"></param>
        internal PdfNamedDestinationCollection(PdfCosDictionary docCatalog, bool isNameObject)
        {
            // The catalog's own Dests dictionary is read first, and the Names tree is consulted
            // only when that dictionary is absent.
            var destCosDict = docCatalog[PdfNames.Dests] as PdfCosDictionary;

            if (destCosDict != null)
            {
                destArray = new PdfCosArray();

                foreach (KeyValuePair<PdfCosName, PdfCosObject> entry in destCosDict.Items)
                {
                    // Keys here are names; turning them into strings gives this source the same
                    // name/value layout that ReadNameTree produces.
                    destArray.Add(new PdfCosString(entry.Key.Value));
                    destArray.Add(entry.Value);
                }
            }
            else
            {
                var nameTree = docCatalog[PdfNames.Names] as PdfCosDictionary;

                if (nameTree != null)
                {
                    destCosDict = nameTree[PdfNames.Dests] as PdfCosDictionary;

                    if (destCosDict != null)
                    {
                        destArray = ReadNameTree(destCosDict);
                    }
                }
            }

            // With neither source present the array starts empty, so after construction destArray
            // is never null for the overrides below.
            if (destArray == null)
            {
                destArray = new PdfCosArray();
            }

            int index = 0;

            for (int i = 0; i < destArray.Length; i = i + 2)
            {
                var dict = (destArray[i + 1] as PdfCosDictionary);
                // A bare destination array is wrapped in a new dictionary under D and written
                // back, so the slot holds the same dictionary object that the named destination
                // wraps.
                if (dict == null)
                {
                    var arr = (destArray[i + 1] as PdfCosArray);

                    if (arr != null)
                    {
                        dict = new PdfCosDictionary();
                        dict[PdfNames.D] = arr;
                        destArray[i + 1] = dict;
                    }
                }

                if (dict != null)
                {
                    var dest = new PdfNamedDestination(dict);
                    dest.CosName = destArray[i] as PdfCosString;

                    // Calling base.InsertItem skips the override, which would otherwise insert
                    // this pair into destArray a second time.
                    base.InsertItem(index, dest);

                    index++;
                }
            }

            // With duplicate names the later entry wins: two items both named A leave the map
            // pointing at the second.
            if (isNameObject)
            {
                destinations = new Dictionary<string, PdfNamedDestination>();
                int count = this.Count;

                for (int i = 0; i < count; i++)
                {
                    destinations[this[i].Name] = this[i];
                }
            }
        }

        /// <summary>
        /// Destination name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public PdfNamedDestination this[string name]
        {
            get
            {
                PdfNamedDestination dest = null;

                // The two lookups differ on duplicate names, since the map returns the last such
                // item and the scan returns the first; both return null when nothing matches.
                if (destinations != null)
                {
                    if (destinations.ContainsKey(name))
                    {
                        dest = destinations[name];
                    }
                }
                else
                {
                    int count = this.Count;

                    for (int i = 0; i < count; i++)
                    {
                        if (this[i].Name == name)
                        {
                            dest = this[i];
                            break;
                        }
                    }
                }

                return dest;
            }
        }

        internal PdfCosArray CosArray
        {
            get
            {
                return destArray;
            }
        }

        #region class methods

        private PdfCosArray ReadNameTree(PdfCosDictionary destNameTreeTree)
        {
            var destArray = new PdfCosArray();
            ReadNameTreeNode(destArray, destNameTreeTree);

            return destArray;
        }

        private void ReadNameTreeNode(PdfCosArray destArray, PdfCosDictionary nameTreeNode)
        {
            var names = nameTreeNode[PdfNames.Names] as PdfCosArray;
            if (names != null)
            {
                // Integer division drops an unpaired trailing element, so a Names array of 5
                // entries gives 2 pairs.
                int pairCount = names.Length / 2;

                for (int i = 0; i < pairCount; i++)
                {
                    var key = names[2 * i] as PdfCosString;
                    PdfCosObject val = (names[2 * i + 1]) as PdfCosDictionary;

                    if (val == null)
                    {
                        val = names[2 * i + 1] as PdfCosArray;
                    }

                    // Pairs with a non-string key, or with a value that is neither a dictionary
                    // nor an array, are left out.
                    if (key != null && val != null)
                    {
                        destArray.Add(key);
                        destArray.Add(val);
                    }
                }
            }

            // Kids are read after this node's own Names, depth first, so the flattened array
            // follows the order of the tree.
            var kids = nameTreeNode[PdfNames.Kids] as PdfCosArray;

            if (kids != null)
            {
                for (int i = 0; i < kids.Length; i++)
                {
                    var dict = (kids[i]) as PdfCosDictionary;
                    ReadNameTreeNode(destArray, dict);
                }
            }
        }
        #endregion

        #region Collection methods

        protected override void InsertItem(int index, PdfNamedDestination newItem)
        {
            // An instance that is already in the list is ignored without error.
            if (IndexOf(newItem) == -1)
            {
                base.InsertItem(index, newItem);

                if (destinations != null && newItem.Name != null)
                {
                    destinations[newItem.Name] = newItem;
                }

                // Only destArray receives the generated string. Count already includes the new
                // item here because base.InsertItem ran first.
                if (string.IsNullOrEmpty(newItem.Name))
                {
                    destArray.Insert(index * 2, new PdfCosString(DateTime.Now.Ticks.ToString() + Count.ToString()));
                }
                else
                {
                    destArray.Insert(index * 2, newItem.CosName);
                }

                destArray.Insert(index * 2 + 1, newItem.CosDictionary);
            }
        }

        protected override void SetItem(int index, PdfNamedDestination newItem)
        {
            var oldItem = this[index];
            base.SetItem(index, newItem);

            if (destinations != null)
            {
                // The old name leaves the map only if the old item no longer appears in the list
                // and the map still points at it. This keeps the map correct during the swaps that
                // Sort performs.
                if (oldItem != null && oldItem.Name != null && IndexOf(oldItem) == -1 &&
                    destinations.ContainsKey(oldItem.Name) && destinations[oldItem.Name] == oldItem)
                {
                    destinations.Remove(oldItem.Name);
                }

                if (newItem.Name != null)
                {
                    destinations[newItem.Name] = newItem;
                }
            }

            // Item k's pair sits at 2k and 2k+1, so for index 2 these are slots 4 and 5.
            destArray[index * 2] = newItem.CosName;
            destArray[index * 2 + 1] = newItem.CosDictionary;
        }

        protected override void RemoveItem(int index)
        {
            var oldItem = this[index];
            base.RemoveItem(index);

            if (destinations != null && oldItem != null && oldItem.Name != null &&
                destinations.ContainsKey(oldItem.Name) && destinations[oldItem.Name] == oldItem)
            {
                destinations.Remove(oldItem.Name);
            }

            // The value slot is removed first so the name slot's index does not shift: for index
            // 1, slot 3 goes and then slot 2.
            destArray.RemoveAt(index * 2 + 1);
            destArray.RemoveAt(index * 2);
        }

        protected override void ClearItems()
        {
            destArray.Clear();
            if (destinations != null)
            {
                destinations.Clear();
            }
            base.ClearItems();
        }
        #endregion

        /// <summary>
        /// Bubble sort by Name using string.CompareTo, which compares with the current culture.
        /// Each swap goes through the indexer setter and so through SetItem, which reorders
        /// destArray and the map along with the list. Swapping X and Y works like this: setting
        /// slot i to Y drops X's map entry, because X is no longer listed. Setting slot i+1 to X
        /// then keeps Y's entry, because Y is still at slot i, and re-adds X.
        /// </summary>
        internal void Sort()
        {
            bool sorted = false;

            while (!sorted)
            {
                sorted = true;
                for (int i = 0; i < this.Count - 1; i++)
                {
                    if (this[i].Name.CompareTo(this[i + 1].Name) > 0)
                    {
                        PdfNamedDestination temp = this[i];
                        this[i] = this[i + 1];
                        this[i + 1] = temp;
                        sorted = false;
                    }
                }
            }
        }
    }
}
