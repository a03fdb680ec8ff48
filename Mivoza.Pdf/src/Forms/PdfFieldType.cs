namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Specifies the field type.
    /// </summary>
    public enum PdfFieldType
    {
        /// <summary>
        /// Unknown is last, at 7, so a default-initialized value reads as TextBox, not Unknown.
        /// </summary>
        TextBox,
        PushButton,
        CheckBox,
        RadioButton,
        ComboBox,
        ListBox,
        Signature,
        Unknown,
    }
}
