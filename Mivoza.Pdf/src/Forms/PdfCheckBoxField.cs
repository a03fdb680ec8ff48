/*
 * Exposes a check box form field whose value is held in its widgets. Reading the value returns the
 * export value of the first checked widget. Writing it either sets every widget through the
 * Checked setter or checks the single widget whose export value matches.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    ///     Represents the PDF check box form field.
    /// </summary>
    public class PdfCheckBoxField : PdfField
    {
        /// <summary>
        /// AddWidgets runs in both cases. Only when fromDocument is true does the field also record
        /// its name and build its parent fields from the dictionary.
        /// </summary>
        internal PdfCheckBoxField(string fieldName, PdfCosDictionary dictionary, bool fromDocument) : base(fieldName)
        {
            Type = PdfFieldType.CheckBox;
            CosDictionary = dictionary;

            if (fromDocument)
            {
                name = fieldName;
                ParentCosDictionary = FormFieldHelper.CreateParentFields(CosDictionary);
            }

            AddWidgets();
        }

        /// <summary>
        ///     Sets a value indicating whether check box widgets are checked.
        /// </summary>        
        public bool Checked
        {
            // This property is write-only and applies the same state to every widget, so a field
            // with several widgets ends up all checked or all cleared.
            set
            {
                for (int i = 0; i < Widgets.Count; i++)
                {
                    (Widgets[i] as PdfCheckBoxWidget).Checked = value;
                }
            }
        }

        /// <summary>
        ///     Gets field value for check box field.
        /// </summary>
        protected override object GetFieldValue()
        {
            // With widgets exporting "A" and "B" where only the second is checked, this returns
            // "B"; the scan stops at the first checked widget.
            for (int i = 0; i < Widgets.Count; i++)
            {
                PdfCheckBoxWidget widget = Widgets[i] as PdfCheckBoxWidget;
                if (widget.Checked)
                {
                    return widget.ExportValue;
                }
            }

            // An empty string, not null, means no widget is checked.
            return "";
        }

        /// <summary>
        ///     Sets field value property.
        /// </summary>
        /// <param name="value">Value to be set.</param>
        protected override void SetFieldValue(object value)
        {
            if (value == null)
            {
                Checked = false;
            }
            else
            {
                // Only a boxed bool takes this branch; a string such as "true" is matched as an
                // export value below.
                if (value.GetType() == typeof (bool))
                {
                    Checked = (bool) value;
                }
                else
                {
                    string exportValue = value.ToString();
                    // All widgets are cleared first, so at most one widget ends up checked: the
                    // first whose export value matches. A value that matches none leaves the field
                    // unchecked.
                    Checked = false;
                    for (int i = 0; i < Widgets.Count; i++)
                    {
                        PdfCheckBoxWidget widget = Widgets[i] as PdfCheckBoxWidget;
                        if (widget.ExportValue == exportValue)
                        {
                            widget.Checked = true;
                            return;
                        }
                    }
                }
            }
        }
    }
}
