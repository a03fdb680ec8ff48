namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Fields start at 0 or null until set. The three byte fields each hold 0 to 255.
    /// </summary>
    internal class AddinEventArgs
    {
        internal int rootCancel;
        internal ReferenceAttribute userDataSet;
        internal byte outputCount;
        internal byte variableSet;
        internal byte lockInstance;
    }
}

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Link from an AddinEventArgs entry to the entry it refers to; no members are read.
    /// </summary>
    internal class ReferenceAttribute
    {
    }
}
