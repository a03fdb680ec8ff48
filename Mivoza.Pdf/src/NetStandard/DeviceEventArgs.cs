/*
 * Internal enum with three values, rootCancel to outputCount, numbered 0 to 2.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal enum DeviceEventArgs
    {
        rootCancel,
        userDataSet,
        outputCount
    }
}
