using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Does nothing: differences are dropped, and every lookup gives -1, null or 0. Derived classes
    /// such as TwoByteEncoding keep ignoring Differences unless they override AddDifference.
    /// </summary>
    internal class NoOpEncoding : PdfEncoding
    {
        #region variables

        #endregion

        #region constructors

        public NoOpEncoding()
        {

        }

        #endregion

        #region methods

        internal override void AddDifference(int code, string text)
        {

        }

        internal override int GetCode(char ch)
        {
            return (-1);
        }

        internal override char[] GetChars(int code)
        {
            return null;
        }

        internal override byte[] GetBytes(string text)
        {
            return null;
        }

        internal override int GetBytes(string text, byte[] buffer)
        {
            return 0;
        }

        internal override string GetString(byte[] data, int offset, int count)
        {
            return null;
        }

        #endregion
    }
}
