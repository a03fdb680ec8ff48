namespace VelnoVel.Mobile.WorkManager.Converters
{
    /// <summary>
    /// The document images, one per known file extension (named as the extension); NotFound for any other.
    /// </summary>
    public enum FileTypeImage
    {
        Pdf,
        Text,
        Txt,
        Jpe,
        Jpeg,
        Jpg,
        Png,
        Gif,
        Zip,
        Doc,
        Docx,
        NotFound
    }
}
