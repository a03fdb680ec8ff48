/*
 * Holds the optional content properties dictionary and the object lists that mirror parts of it.
 * Each PdfOptionalContentGroupList shares its COS array by reference with the dictionary, so
 * adding or removing groups through a list edits the dictionary directly. The public constructor
 * builds a fresh dictionary with an empty OCGs array and a default configuration with a fixed
 * Name. The internal constructor adopts an existing dictionary and creates any missing D, ON, OFF,
 * Locked and Order entries. It then sets each group's default state and lock flag and builds the
 * display tree from Order.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.OptionalContent
{
    /// <summary>
    /// Represents optional content properties dictionary.
    /// </summary>
    public class PdfOptionalContentProperties
    {
        /// <summary>
        /// Either a new container or the dictionary passed in; it is modified in place when missing
        /// entries are added.
        /// </summary>
        PdfCosDictionary _cosOCPropertiesDictionary;

        PdfOptionalContentGroupList _optionalContentGroupList;
        /// <summary>
        /// These three lists mirror the ON, OFF and Locked arrays of the default configuration
        /// dictionary D.
        /// </summary>
        PdfOptionalContentGroupList _defaultOptionalContentGroupListOn;
        PdfOptionalContentGroupList _defaultOptionalContentGroupListOff;
        PdfOptionalContentGroupList _defaultOptionalContentGroupListLocked;

        PdfOptionalContentDisplayTree _displayTree;

        /// <summary>
        /// Initializes new instance of optional content properties dictionary.
        /// </summary>
        public PdfOptionalContentProperties()
        {
            _cosOCPropertiesDictionary = new PdfCosDictionaryContainer();

            _optionalContentGroupList = new PdfOptionalContentGroupList();
            // Storing the list's own array keeps the dictionary's OCGs entry and the list in step.
            _cosOCPropertiesDictionary[PdfNames.OCGs] = _optionalContentGroupList.CosOCGArray;

            PdfCosDictionary defaultOptionalContentConfigurationDictionary = new PdfCosDictionary();
            defaultOptionalContentConfigurationDictionary[PdfNames.Name] = new PdfCosString("MIVOZA.PDF:OptionalContent");

            _defaultOptionalContentGroupListOn = new PdfOptionalContentGroupList();
            defaultOptionalContentConfigurationDictionary[PdfNames.ON] = _defaultOptionalContentGroupListOn.CosOCGArray;

            _defaultOptionalContentGroupListOff = new PdfOptionalContentGroupList();
            defaultOptionalContentConfigurationDictionary[PdfNames.OFF] = _defaultOptionalContentGroupListOff.CosOCGArray;

            _defaultOptionalContentGroupListLocked = new PdfOptionalContentGroupList();
            defaultOptionalContentConfigurationDictionary[PdfNames.Locked] = _defaultOptionalContentGroupListLocked.CosOCGArray;

            _cosOCPropertiesDictionary[PdfNames.D] = defaultOptionalContentConfigurationDictionary;

            _displayTree = new PdfOptionalContentDisplayTree();
        }

        internal PdfOptionalContentProperties(PdfCosDictionary cosOCPropertiesDictionary)
        {
            _cosOCPropertiesDictionary = cosOCPropertiesDictionary;
            // Wraps each dictionary in OCGs as a group and creates an empty OCGs array if none
            // exists.
            _optionalContentGroupList = new PdfOptionalContentGroupList(cosOCPropertiesDictionary);

            var cosDefaultOptionalContentConfigurationDictionary = cosOCPropertiesDictionary[PdfNames.D] as PdfCosDictionary;
            if (cosDefaultOptionalContentConfigurationDictionary == null)
            {
                cosDefaultOptionalContentConfigurationDictionary = new PdfCosDictionary();
                cosOCPropertiesDictionary[PdfNames.D] = cosDefaultOptionalContentConfigurationDictionary;
            }

            // Records that the dictionary had no ON array, in which case every group is treated as
            // On below.
            bool noOnObject = false;
            var cosDefaultOptionalContentArrayOn = cosDefaultOptionalContentConfigurationDictionary[PdfNames.ON] as PdfCosArray;
            if (cosDefaultOptionalContentArrayOn == null)
            {
                cosDefaultOptionalContentArrayOn = new PdfCosArray();
                cosDefaultOptionalContentConfigurationDictionary[PdfNames.ON] = cosDefaultOptionalContentArrayOn;
                noOnObject = true;
            }

            // The list is built empty and then given the existing array, so the array's entries
            // are not turned into groups here. Groups are added in the loop below, and InsertItem
            // skips the COS insert for entries already in the array.
            _defaultOptionalContentGroupListOn = new PdfOptionalContentGroupList();
            _defaultOptionalContentGroupListOn.CosOCGArray = cosDefaultOptionalContentArrayOn;

            var cosDefaultOptionalContentArrayOff = cosDefaultOptionalContentConfigurationDictionary[PdfNames.OFF] as PdfCosArray;
            if (cosDefaultOptionalContentArrayOff == null)
            {
                cosDefaultOptionalContentArrayOff = new PdfCosArray();
                cosDefaultOptionalContentConfigurationDictionary[PdfNames.OFF] = cosDefaultOptionalContentArrayOff;
            }

            _defaultOptionalContentGroupListOff = new PdfOptionalContentGroupList();
            _defaultOptionalContentGroupListOff.CosOCGArray = cosDefaultOptionalContentArrayOff;

            var cosDefaultOptionalContentArrayLocked = cosDefaultOptionalContentConfigurationDictionary[PdfNames.Locked] as PdfCosArray;
            if (cosDefaultOptionalContentArrayLocked == null)
            {
                cosDefaultOptionalContentArrayLocked = new PdfCosArray();
                cosDefaultOptionalContentConfigurationDictionary[PdfNames.Locked] = cosDefaultOptionalContentArrayLocked;
            }

            _defaultOptionalContentGroupListLocked = new PdfOptionalContentGroupList();
            _defaultOptionalContentGroupListLocked.CosOCGArray = cosDefaultOptionalContentArrayLocked;

            for (int i = 0; i < _optionalContentGroupList.Count; i++)
            {
                // The OFF test runs after the ON test, so a group listed in both ends with
                // DefaultState Off while still being added to both lists. Example: with no ON
                // array and OCGs [A, B], both groups become On and the new ON array fills with A
                // and B, since neither was in it.
                if (cosDefaultOptionalContentArrayOn.IndexOf(_optionalContentGroupList[i].CosOCG) != -1 | noOnObject)
                {
                    _optionalContentGroupList[i].DefaultState = PdfOptionalContentGroupDefaultState.On;
                    _defaultOptionalContentGroupListOn.Add(_optionalContentGroupList[i]);
                }
                if (cosDefaultOptionalContentArrayOff.IndexOf(_optionalContentGroupList[i].CosOCG) != -1)
                {
                    _optionalContentGroupList[i].DefaultState = PdfOptionalContentGroupDefaultState.Off;
                    _defaultOptionalContentGroupListOff.Add(_optionalContentGroupList[i]);
                }
                // Locked is independent of the on/off state; only the flag and the Locked list
                // change.
                if (cosDefaultOptionalContentArrayLocked.IndexOf(_optionalContentGroupList[i].CosOCG) != -1)
                {
                    _optionalContentGroupList[i].Locked = true;
                    _defaultOptionalContentGroupListLocked.Add(_optionalContentGroupList[i]);
                }
            }

            // Order is created empty when absent, which gives a display tree with no nodes.
            var cosOrderArray = cosDefaultOptionalContentConfigurationDictionary[PdfNames.Order] as PdfCosArray;
            if (cosOrderArray == null)
            {
                cosOrderArray = new PdfCosArray();
                cosDefaultOptionalContentConfigurationDictionary[PdfNames.Order] = cosOrderArray;
            }

            // Order entries are matched to groups through this list's OCGs array, so a dictionary
            // that is not in OCGs produces no node.
            _displayTree = new PdfOptionalContentDisplayTree(cosOrderArray, _optionalContentGroupList);
        }

        internal PdfCosDictionary CosOCPropertiesDictionary
        {
            get
            {
                return _cosOCPropertiesDictionary;
            }
        }

        internal PdfOptionalContentGroupList OptionalContentGroupList
        {
            get
            {
                return _optionalContentGroupList;
            }
        }

        /// <summary>
        /// The On list is filled from the existing ON array or, when none existed, from every
        /// group.
        /// </summary>
        internal PdfOptionalContentGroupList DefaultOptionalContentGroupListOn
        {
            get
            {
                return _defaultOptionalContentGroupListOn;
            }
        }

        internal PdfOptionalContentGroupList DefaultOptionalContentGroupListOff
        {
            get
            {
                return _defaultOptionalContentGroupListOff;
            }
        }

        internal PdfOptionalContentGroupList DefaultOptionalContentGroupListLocked
        {
            get
            {
                return _defaultOptionalContentGroupListLocked;
            }
        }

        /// <summary>
        /// Gets optional content properties display tree.
        /// </summary>
        public PdfOptionalContentDisplayTree DisplayTree
        {
            get
            {
                // The same tree instance is returned every time; this class does not copy changes
                // to its nodes into Order.
                return _displayTree;
            }
        }
    }
}
