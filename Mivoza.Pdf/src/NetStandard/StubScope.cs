/*
 * Values run 0 to 5: variableSet is rootCancel plus 3, then lockInstance 4, fontSet 5.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal enum StubScope
    {
        rootCancel,
        userDataSet,
        outputCount,
        variableSet = rootCancel + 3,
        lockInstance,
        fontSet
    }
}
