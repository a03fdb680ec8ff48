using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Defines information for combo box.
    /// </summary>
    public class PdfComboBoxField : PdfListField
    {
        internal PdfComboBoxField(string name, PdfCosDictionary dictionary, bool isLoaded) : base(name)
        {
            // The Type must be set before the dictionary is read so the list-field logic treats
            // this field as a combo box.
            Type = PdfFieldType.ComboBox;

            // combo box field entry: opt.
            PdfCosArray optArray = dictionary[PdfNames.Opt] as PdfCosArray;
            // A newly created field has no /Opt, so an empty array is added to keep option
            // handling uniform.
            if (optArray == null)
            {
                // occurs when form is created.
                // opt is variable for combo box and list box fields.
                optArray = new PdfCosArray();
                dictionary[PdfNames.Opt] = optArray;
            }

            this.CosDictionary = dictionary;
            // Only a field loaded from a file takes its name and flags from the dictionary.
            if (isLoaded)
            {
                this.name = name;
                this.ParentCosDictionary = FormFieldHelper.CreateParentFields(this.CosDictionary);
            }
            // Runs after ParentCosDictionary is assigned, since both calls read from the dictionary.
            AddWidgets();
            PopulateField();
        }
    }
}
