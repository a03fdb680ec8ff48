using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.OptionalContent
{
    /// <summary>
    /// Represent optional content dispaly tree node.
    /// </summary>
    public class PdfOptionalContentDisplayTreeNode
    {
        /// <summary>
        /// A node holds either a label or a group, never both. Each setter clears the other field.
        /// </summary>
        string _label;
        PdfOptionalContentGroup _group;
        PdfOptionalContentDisplayTreeNodeCollection _subNodes;

        /// <summary>
        /// Initializes nes instance of optional content display tree node and specifies optional content group for node.
        /// </summary>
        /// <param name="group">Optional content group.</param>
        public PdfOptionalContentDisplayTreeNode(PdfOptionalContentGroup group)
        {
            Group = group;
            _label = null;
            _subNodes = new PdfOptionalContentDisplayTreeNodeCollection();
        }

        /// <summary>
        /// Initializes nes instance of optional content display tree node and specifies node label.
        /// </summary>
        /// <param name="label">Node label.</param>
        public PdfOptionalContentDisplayTreeNode(string label)
        {
            Label = label;
            _group = null;
            _subNodes = new PdfOptionalContentDisplayTreeNodeCollection();
        }

        /// <summary>
        /// Specifies node label.
        /// </summary>
        public string Label
        {
            set
            {
                // Null is rejected so that the node always has either a label or a group.
                if (value == null)
                    throw new ArgumentNullException("Label");

                _label = value;
                _group = null;
            }
        }

        /// <summary>
        /// Specifies optional content group associated with display tree node.
        /// </summary>
        public PdfOptionalContentGroup Group
        {
            set
            {
                if (value == null)
                    throw new ArgumentNullException("Group");

                _group = value;
                _label = null;
            }
        }

        /// <summary>
        /// Returns subnodes of the current node.
        /// </summary>
        public PdfOptionalContentDisplayTreeNodeCollection Nodes
        {
            get
            {
                return _subNodes;
            }
            internal set
            {
                _subNodes = value;
            }
        }

        /// <summary>
        /// Returns the node's entries to splice into the parent Order array. For example, group G
        /// with children A and B gives [G, [A B]]. Label L with children gives [[L A B]], and a
        /// bare label gives [L].
        /// </summary>
        internal PdfCosArray ToArray()
        {
            PdfCosArray cosArray = new PdfCosArray();
            if (_group != null)
            {
                cosArray.Add(_group.CosOCG);
                // Children go in a nested array that follows the group entry, which is how the
                // reading constructors reattach them.
                if (_subNodes.Count > 0)
                    cosArray.Add(_subNodes.ToArray());
            }
            else if (_subNodes.Count > 0)
            {
                // A label with children is written as one array that starts with the label, which
                // the collection constructor reads as the label's own subtree.
                var subCosArray = new PdfCosArray();
                subCosArray.Add(new PdfCosString(_label));
                PdfCosArray childsCopy = _subNodes.ToArray();
                for (int i = 0; i < childsCopy.Length; i++)
                    subCosArray.Add(childsCopy[i]);
                cosArray.Add(subCosArray);
            }
            else
                cosArray.Add(new PdfCosString(_label));
            return cosArray;
        }
    }
}
