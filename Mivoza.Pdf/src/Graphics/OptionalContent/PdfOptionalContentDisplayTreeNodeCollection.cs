using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.OptionalContent
{
    /// <summary>
    /// Represents optional content display tree node collection.
    /// </summary>
    public class PdfOptionalContentDisplayTreeNodeCollection : Collection<PdfOptionalContentDisplayTreeNode>
    {
        /// <summary>
        /// Initializes new instance of optional content display tree node collection.
        /// </summary>
        public PdfOptionalContentDisplayTreeNodeCollection()
        {
        }

        /// <summary>
        /// Parses a nested Order array. A string that comes first becomes the label, and all
        /// following entries become its children rather than its siblings.
        /// </summary>
        internal PdfOptionalContentDisplayTreeNodeCollection(PdfCosArray cosOrderArray, PdfOptionalContentGroupList optionalContentGroupList)
        {
            var currentNodeCollection = this;
            PdfOptionalContentDisplayTreeNode currentNode = null;
            for (int i = 0; i < cosOrderArray.Length; i++)
            {
                PdfCosDictionaryContainer cosOCG = cosOrderArray[i] as PdfCosDictionaryContainer;
                if (cosOCG != null)
                {
                    PdfOptionalContentGroup group = optionalContentGroupList.GetOptionalContentGroupForCosObject(cosOCG);
                    if (group != null)
                    {
                        currentNode = new PdfOptionalContentDisplayTreeNode(group);
                        currentNodeCollection.Add(currentNode);
                    }
                }

                PdfCosString cosStr = cosOrderArray[i] as PdfCosString;
                if (cosStr != null)
                {
                    currentNode = new PdfOptionalContentDisplayTreeNode(cosStr.Value);
                    currentNodeCollection.Add(currentNode);
                    // After a leading label, later entries are added under that label. A string at
                    // any other position is just a sibling node.
                    if (i == 0)
                        currentNodeCollection = currentNode.Nodes;
                }

                PdfCosArray subCosOrderArray = cosOrderArray[i] as PdfCosArray;
                // A nested array that starts with a label is a sibling subtree. Any other nested
                // array with no preceding node is ignored at this level.
                if (subCosOrderArray != null && subCosOrderArray.Length > 0 && subCosOrderArray[0] is PdfCosString)
                {
                    foreach (PdfOptionalContentDisplayTreeNode labelNode in new PdfOptionalContentDisplayTreeNodeCollection(subCosOrderArray, optionalContentGroupList))
                        currentNodeCollection.Add(labelNode);
                }
                else if (subCosOrderArray != null && currentNode != null)
                    currentNode.Nodes = new PdfOptionalContentDisplayTreeNodeCollection(subCosOrderArray, optionalContentGroupList);
            }
        }

        /// <summary>
        /// Inserts the specified optional content display tree node into the collection at the specified index.
        /// </summary>
        /// <param name="index">The index at which item should be inserted.</param>
        /// <param name="newItem">The item to insert.</param>
        protected override void InsertItem(int index, PdfOptionalContentDisplayTreeNode newItem)
        {
            // Duplicate node instances are ignored silently rather than throwing. This keeps a
            // node from being written twice into the Order array.
            if (IndexOf(newItem) == -1)
                base.InsertItem(index, newItem);
        }

        // Replaces the element at the specified index.
        /// <param name="index">The index at which item should be replaced.</param>
        /// <param name="newItem">The new value.</param>
        protected override void SetItem(int index, PdfOptionalContentDisplayTreeNode newItem)
        {
            base.SetItem(index, newItem);
        }

        /// <summary>
        /// Removes the optional content display tree node at the specified index from the collection.
        /// </summary>
        /// <param name="index">The index at which item should be removed.</param>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
        }

        /// <summary>
        /// Removes all optional content display tree nodes from the collection.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
        }

        /// <summary>
        /// Flattens each node's entries into one array, so a node can contribute more than one
        /// entry, such as a group followed by its child array.
        /// </summary>
        internal PdfCosArray ToArray()
        {
            var cosArray = new PdfCosArray();
            for (int i = 0; i < Count; i++)
            {
                PdfCosArray itemsCopy = this[i].ToArray();
                for (int t = 0; t < itemsCopy.Length; t++)
                    cosArray.Add(itemsCopy[t]);
            }
            return cosArray;
        }
    }
}
