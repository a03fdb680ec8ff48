using System;
using System.Linq;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents a Form field that allows user to selects multiple items from a list box
    /// </summary>
    public class PdfListBoxField : PdfListField
    {
        internal PdfListBoxField(string name, PdfCosDictionary container, bool originalCreation)
            : base(name)
        {
            Type = PdfFieldType.ListBox;

            // The container cast is redundant; the parameter is already a PdfCosDictionary.
            PdfCosArray options = container[PdfNames.Opt] as PdfCosArray;

            // For compabilities: even in selection field, the Opt array is requiered to be present.
            if (options == null)
            {
                options = new PdfCosArray();
                container[PdfNames.Opt] = options;
            }

            CosDictionary = container;

            // Only newly created fields set the name and activator; loaded fields keep what their
            // dictionary holds.
            if (originalCreation)
            {
                this.name = name;
                ParentCosDictionary = FormFieldHelper.CreateParentFields(CosDictionary);
            }

            AddWidgets();
            PopulateField();
        }
    }
}
