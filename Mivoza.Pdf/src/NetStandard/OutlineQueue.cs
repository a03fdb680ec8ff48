using System.Collections.Generic; 
namespace Mivoza.Pdf.NetStandard
{ 
    /// <summary>
    /// items starts null and must be created before items are added.
    /// </summary>
    internal class OutlineQueue
    {
        internal List<ViewStack> items;
    }
}
