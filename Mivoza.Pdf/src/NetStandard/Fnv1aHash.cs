/*
 * Hashes a string with 32-bit FNV-1a over its UTF-16 code units rather than bytes. Null yields 0,
 * and an empty string yields the offset basis 0x811c9dc5.
 */
namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Computes FNV-1a hashes of strings.
    /// </summary>
    internal sealed class Fnv1aHash
    {
        #region Methods
        internal static uint ComputeHash(string source)
        {
            uint retValue = 0;

            if (source != null)
            {
                retValue = 0x811c9dc5;
                for (int i = 0; i < source.Length; i++)
                {
                    retValue = ((source[i] ^ retValue) * 0x1000193);
                }
            }

            return retValue;
        }
        #endregion
    }
}
