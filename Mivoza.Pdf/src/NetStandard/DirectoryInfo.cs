/*
 * Internal enum with five values, rootCancel to lockInstance, numbered 0 to 4.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal enum DirectoryInfo
    {
        rootCancel,
        userDataSet,
        outputCount,
        variableSet,
        lockInstance
    }
}
