/*
 * Values run 0 to 5 without gaps: lockInstance is 4 and fontSet, variableSet plus 2, is 5.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal enum MethodSettings
    {
        rootCancel,
        userDataSet,
        outputCount,
        variableSet = outputCount + 1,
        lockInstance = outputCount + 2,
        fontSet = variableSet + 2,
    }
}
