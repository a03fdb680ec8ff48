/*
 * Recognizes the fourteen standard rubber stamp names. IsStandardName compares exactly and
 * case-sensitively.
 */
namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Rubber stamp annotation standard names.
    /// </summary>
    public class PdfRubberStampAnnotationName
    {
        internal static bool IsStandardName(string stampName)
        {
            // Any other string returns false, including null, which matches no case, and names
            // that differ only in letter case.
            switch (stampName)
            {
                case "Approved":
                case "AsIs":
                case "Confidential":
                case "Departmental":
                case "Draft":
                case "Experimental":
                case "Expired":
                case "Final":
                case "ForComment":
                case "ForPublicRelease":
                case "NotApproved":
                case "NotForPublicRelease":
                case "Sold":
                case "TopSecret":
                    return true;
            }

            return false;
        }
    }
}
