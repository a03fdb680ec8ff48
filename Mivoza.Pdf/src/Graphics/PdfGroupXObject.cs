/*
 * Wraps a group dictionary, and Create chooses the wrapper type from its /S entry: /Transparency
 * yields a PdfTransparencyGroup, and anything else yields the plain base type.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    ///<summary>
    ///Represents a group XObject.
    ///</summary>
    public class PdfGroupXObject
    {
        /// <summary>
        /// Underlying group dictionary.
        /// </summary>
        protected PdfCosDictionary cosGroup;

        internal PdfGroupXObject(PdfCosDictionary groupXObject)
        {
            cosGroup = groupXObject;
        }

        internal static PdfGroupXObject Create(PdfCosDictionary cosGroup)
        {
            PdfGroupXObject groupXObject = null;
            // A missing /S reads as the empty string and so falls to the plain group.
            if (cosGroup.GetKeyValueAsString(PdfNames.S, "") == "/Transparency")
            {
                groupXObject = new PdfTransparencyGroup(cosGroup);
            }
            else
            {
                groupXObject = new PdfGroupXObject(cosGroup);
            }
            return groupXObject;
        }
    }
}
