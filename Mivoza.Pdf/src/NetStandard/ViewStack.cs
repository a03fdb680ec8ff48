using System.Collections.Generic;
namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// values starts null. Its values are short, so each one must fit in -32768 to
    /// 32767.
    /// </summary>
    internal class ViewStack
    {
        internal Dictionary<uint, short> values;
    }
}
