using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Mac table. characters holds one character per byte code 0 to 255, and byteCodes is the
    /// identity, so a string position equals its byte code.
    /// </summary>
    internal class MacRomanTableEncoding : SingleByteEncoding
    {
        #region constructors        

        internal MacRomanTableEncoding()
        {
            characters = "\0\x0001\x0002\x0003\x0004\x0005\x0006\x0007\b\t\n\x000b\f\r\x000e\x000f\x0010\x0011\x0012\x0013\x0014\x0015\x0016\x0017\x0018\x0019\x001a\x001b\x001c\x001d\x001e\x001f !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~\x007fÄÅÇÉÑÖÜáàâäãåçéèêëíìîïñóòôöõúùûü†°¢£§•¶ß®©™´¨≠ÆØ∞±≤≥¥µ∂∑∏π∫ªºΩæø¿¡¬√ƒ≈∆«»…\x00a0ÀÃÕŒœ–—“”‘’÷◊ÿŸ⁄€‹›ﬁﬂ‡·‚„‰ÂÊÁËÈÍÎÏÌÓÔ\xf8ffÒÚÛÙıˆ˜¯˘˙˚¸˝˛ˇ";
            for (int index = 0;  index < byteCodes.Length; index++)
            {
                byteCodes[index] = (byte)index;
            }
        }

        #endregion
    }
}
