namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Starts at 2: Short is 3, Long 4 and Rational 5. 0 is not a member, so
    /// default(TiffFieldType) names nothing.
    /// </summary>
    internal enum TiffFieldType
    {
        Ascii = 2,
        Short = Ascii + 1,
        Long,
        Rational
    }
}
