/*
 * Reads the action's /Fields array into a list of field-name strings once, when the action is
 * built.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
    public class PdfResetFormAction : PdfAction
    {
        /// <summary>
        /// Filled only by the constructor; changes to this list are not written back to /Fields.
        /// </summary>
        protected List<string> fields;
        internal PdfResetFormAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {
            // Created before reading, so a missing /Fields leaves an empty list rather than null.
            // Elements that are not strings are skipped.
            fields = new List<string>();
            var cosFields = cosAction.GetKeyValueAsArray("/Fields", null);
            if (cosFields != null)
            {
                for (int fieldIndex = 0; fieldIndex < cosFields.Length; fieldIndex++)
                {
                    var cosFieldName = cosFields.GetElement(fieldIndex) as PdfCosString;
                    if (cosFieldName != null)
                    {
                        fields.Add(cosFieldName.Value);
                    }
                }
            }
        }
    }
}
