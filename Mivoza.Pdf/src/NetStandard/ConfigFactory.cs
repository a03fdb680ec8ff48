/*
 * Values run 0 to 4 without gaps, since variableSet is outputCount plus 1.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal enum ConfigFactory
    {
        rootCancel,
        userDataSet,
        outputCount,
        variableSet = outputCount + 1,
        lockInstance
    }
}
