using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.OptionalContent
{
    /// <summary>
    /// Represents display tree for optional content.
    /// </summary>
    public class PdfOptionalContentDisplayTree
    {
        PdfOptionalContentDisplayTreeNodeCollection _rootNodes;

        /// <summary>
        /// Instantiates new instance of optional content display tree.
        /// </summary>
        public PdfOptionalContentDisplayTree()
        {
            _rootNodes = new PdfOptionalContentDisplayTreeNodeCollection();
        }

        /// <summary>
        /// Builds the tree from an Order array. A group or string becomes a root node, and a nested
        /// array that follows becomes the children of the most recent root node.
        /// </summary>
        internal PdfOptionalContentDisplayTree(PdfCosArray cosOrderArray, PdfOptionalContentGroupList optionalContentGroupList)
            : this()
        {
            PdfOptionalContentDisplayTreeNode currentNode = null;
            for (int i = 0; i < cosOrderArray.Length; i++)
            {
                // An entry can match several of the three type tests below, so each test runs
                // independently rather than as an else chain.
                PdfCosDictionaryContainer cosOCG = cosOrderArray[i] as PdfCosDictionaryContainer;
                if (cosOCG != null)
                {
                    PdfOptionalContentGroup group = optionalContentGroupList.GetOptionalContentGroupForCosObject(cosOCG);
                    // Groups that are not in the document's group list are skipped silently. The
                    // previous node then stays current.
                    if (group != null)
                    {
                        currentNode = new PdfOptionalContentDisplayTreeNode(group);
                        _rootNodes.Add(currentNode);
                    }
                }

                PdfCosString cosStr = cosOrderArray[i] as PdfCosString;
                if (cosStr != null)
                {
                    currentNode = new PdfOptionalContentDisplayTreeNode(cosStr.Value);
                    _rootNodes.Add(currentNode);
                }

                PdfCosArray subCosOrderArray = cosOrderArray[i] as PdfCosArray;
                if (subCosOrderArray != null)
                {
                    // A nested array attaches to the last root node created, replacing any
                    // children it already had, unless it starts with a label: then it is a
                    // sibling subtree.
                    if (currentNode != null && !(subCosOrderArray.Length > 0 && subCosOrderArray[0] is PdfCosString))
                        currentNode.Nodes = new PdfOptionalContentDisplayTreeNodeCollection(subCosOrderArray, optionalContentGroupList);
                    else
                    {
                        // A labelled nested array, or one with no preceding node, contributes each of its parsed
                        // nodes as a root.
                        var nodeCollection = new PdfOptionalContentDisplayTreeNodeCollection(subCosOrderArray, optionalContentGroupList);
                        for (int j = 0; j < nodeCollection.Count; j++)
                            _rootNodes.Add(nodeCollection[j]);
                    }
                }
            }
        }

        /// <summary>
        /// Gets optional content display tree nodes. 
        /// </summary>
        public PdfOptionalContentDisplayTreeNodeCollection Nodes
        {
            get
            {
                return _rootNodes;
            }
        }
    }
}
