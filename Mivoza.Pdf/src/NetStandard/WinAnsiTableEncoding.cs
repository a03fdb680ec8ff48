/*
 * Fills the shared single-byte tables for the WinAnsi encoding, the default that
 * PdfEncoding.FromName and FromCosObject fall back to.
 */
using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.NetStandard
{
    internal class WinAnsiTableEncoding : SingleByteEncoding
    {
        #region variables

        #endregion

        #region constructors

        internal WinAnsiTableEncoding()
        {
            // The string holds one character per byte code from 0 to 255.
            characters = "\0\x0001\x0002\x0003\x0004\x0005\x0006\x0007\b\t\n\x000b\f\r\x000e\x000f\x0010\x0011\x0012\x0013\x0014\x0015\x0016\x0017\x0018\x0019\x001a\x001b\x001c\x001d\x001e\x001f !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~\x007f€ ‚ƒ„…†‡ˆ‰Š‹Œ Ž  ‘’“”•–—˜™š›œšžŸ\x00a0¡¢£¤¥¦§¨©ª«¬\x00ad®¯°±²³´µ¶·¸¹º»¼½¾¿ÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÐÑÒÓÔÕÖ×ØÙÚÛÜÝÞßàáâãäåæçèéêëìíîïðñòóôõö÷øùúûüýþÿ";
            // The identity fill makes a character's position in characters equal to its byte code,
            // which GetCode relies on.
            for (int index = 0; index < byteCodes.Length; index++)
            {
                byteCodes[index] = (byte)index;
            }
        }

        #endregion

        #region fields

        #endregion

        #region properties

        /// <summary>
        /// One shared instance. Applying differences to it through AddDifference would change it for
        /// every caller.
        /// </summary>
        private static WinAnsiTableEncoding instance = new WinAnsiTableEncoding();
        internal static WinAnsiTableEncoding Instance
        {
            get
            {
                return instance;
            }
        }

        #endregion

        #region methods

        #endregion
    }
}
