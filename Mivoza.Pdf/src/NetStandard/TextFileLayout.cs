/*
 * Values run 0 to 4; lockInstance is outputCount plus 2, so 4.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal enum TextFileLayout
    {
        rootCancel,
        userDataSet,
        outputCount,
        variableSet,
        lockInstance = outputCount + 2
    }
}
