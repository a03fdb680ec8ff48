namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Starts at 2: userDataSet is 3, outputCount 4 and variableSet 5. 0 is not a member, so
    /// default(TiffFieldType) names nothing.
    /// </summary>
    internal enum TiffFieldType
    {
        rootCancel = 2,
        userDataSet = rootCancel + 1,
        outputCount,
        variableSet
    }
}
