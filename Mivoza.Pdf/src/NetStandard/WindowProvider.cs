/*
 * Internal enum with four values, rootCancel to variableSet, numbered 0 to 3.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal enum WindowProvider
    {
        rootCancel,
        userDataSet,
        outputCount,
        variableSet
    }
}
