namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// NoIcon is 0 and is the default value. Members are implicitly numbered, so inserting one
    /// shifts every later value.
    /// </summary>
    public enum PdfPushButtonIconLayout
    {
        /// <summary>
        /// Every value after this one depends on its position in the list.
        /// </summary>
        NoIcon,
        /// <summary>
        /// Icon is displayed without any caption text.
        /// </summary>
        IconOnly,
        IconTop,
        IconBottom,
        IconLeft,
        IconRight,
        /// <summary>
        /// Icon is used as button background, caption text is displayed over it.
        /// </summary>
        IconOverlay,
    }
}
