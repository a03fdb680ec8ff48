/*
 * Assigns structure-parent keys and fills the parent tree that links objects and marked content
 * back to their structure elements. AssignStructParents first numbers every queued object in
 * structParentElements. It then walks each page and, recursively, the Form XObjects in its
 * resources, turning pending marked-content arrays into parent-tree entries. All new keys come
 * from one running counter that starts at ParentTreeNextKey and is written back at the end, so a
 * later run continues after the last key handed out.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System.Collections.Generic;

namespace Mivoza.Pdf.LogicalStructure
{
    public class PdfStructureTree
    {
        /// <summary>
        /// Objects that need a StructParent entry, each mapped to the structure element it belongs
        /// to.
        /// </summary>
        private Dictionary<PdfCosDictionary, PdfStructureElement> structParentElements;

        private PdfCosDictionary treeRoot;
        private PdfFixedDocument document;

        private NetStandard.NumberTree parentTree;

        internal int ParentTreeNextKey
        {
            get
            {
                // Falls back to 0 when the root has no ParentTreeNextKey entry.
                return treeRoot.GetKeyValueAsInt(PdfNames.ParentTreeNextKey, 0);
            }
            set
            {
                treeRoot[PdfNames.ParentTreeNextKey] = new PdfCosNumber(value);
            }
        }

        internal void AssignStructParents()
        {
            int nextKey = ParentTreeNextKey;
            // With a stored next key of 5, two queued objects get StructParent 5 and 6, the first
            // page lacking StructParents then gets 7, and 8 is stored at the end.
            foreach (KeyValuePair<PdfCosDictionary, PdfStructureElement> pair in structParentElements)
            {
                pair.Key[PdfNames.StructParent] = new PdfCosNumber(nextKey);
                parentTree.Insert(nextKey, pair.Value.CosDictionary);
                nextKey++;
            }
            for (int i = 0; i < document.Pages.Count; i++)
            {
                UpdateStructParents(document.Pages[i].CosDictionary, ref nextKey);
            }
            ParentTreeNextKey = nextKey;
        }

        private void UpdateStructParents(PdfCosDictionary dictionary, ref int nextKey)
        {
            // The array holds flat pairs: a marked-content number followed by the element that
            // content belongs to.
            PdfCosArray markedContent = dictionary[NetStandard.InternalNames.StructureElements] as PdfCosArray;
            if (markedContent != null)
            {
                // Cleared once read, so these pairs are consumed by this call.
                dictionary[NetStandard.InternalNames.StructureElements] = null;
                int key = -1;
                // A dictionary that already has StructParents keeps its key, and its existing
                // parent-tree array is extended; otherwise it takes the next counter value.
                if (dictionary[PdfNames.StructParents] == null)
                {
                    int currentKey = nextKey++;
                    key = currentKey;
                    dictionary[PdfNames.StructParents] = new PdfCosNumber(key);
                }
                else
                {
                    key = dictionary.GetKeyValueAsInt(PdfNames.StructParents, 0);
                }
                PdfCosArray parents = parentTree.Find(key) as PdfCosArray;
                if (parents == null)
                {
                    parents = new PdfCosArray();
                }
                for (int i = 0; i < markedContent.Length; i += 2)
                {
                    PdfCosNumber contentId = markedContent[i] as PdfCosNumber;
                    // Each marked-content number indexes the parents array, so id 3 puts its
                    // element at slot 3.
                    parents.SetElement((int)contentId.Value, markedContent[i + 1], true);
                }
                parentTree.Insert(key, parents);
            }
            PdfCosDictionary resources = dictionary[PdfNames.Resources] as PdfCosDictionary;
            if (resources != null)
            {
                PdfCosDictionary xObjects = resources[PdfNames.XObject] as PdfCosDictionary;
                if (xObjects != null)
                {
                    string[] keys = xObjects.Keys;
                    foreach (string key in keys)
                    {
                        PdfCosDictionary xObject = xObjects[key] as PdfCosDictionary;
                        // Only Form XObjects are descended into, sharing the same counter so their
                        // keys continue the sequence.
                        if (xObject != null && xObject.GetKeyValueAsString(PdfNames.Subtype, "") == PdfNames.Form.Value)
                        {
                            UpdateStructParents(xObject, ref nextKey);
                        }
                    }
                }
            }
        }
    }
}
