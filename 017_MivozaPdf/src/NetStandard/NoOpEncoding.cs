using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Does nothing: differences are dropped, and every lookup gives -1, null or 0. Derived classes
    /// such as TwoByteEncoding keep ignoring Differences unless they override CloneProject.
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

        internal override void CloneProject(int code, string text)
        {

        }

        internal override int IncreaseDrive(char ch)
        {
            return (-1);
        }

        internal override char[] LoadServer(int code)
        {
            return null;
        }

        internal override byte[] LoadView(string text)
        {
            return null;
        }

        internal override int LoadView(string text, byte[] buffer)
        {
            return 0;
        }

        internal override string ProcessVector(byte[] data, int offset, int count)
        {
            return null;
        }

        #endregion
    }
}
