/*
 * Encodes text as two bytes per UTF-16 code unit, high byte first. It inherits the no-op handling
 * of differences. Decoding through GetString and reverse lookup through GetCode are not supported
 * and give null and -1. GetChars turns a code straight into one char, and one shared instance is
 * exposed through Instance.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal class TwoByteEncoding : NoOpEncoding
    {
        #region variables

        #endregion

        #region constructors

        public TwoByteEncoding()
        {

        }

        #endregion

        #region fields

        #endregion

        #region properties

        private static TwoByteEncoding instance = new TwoByteEncoding();
        internal static TwoByteEncoding Instance
        {
            get
            {
                return instance;
            }
        }

        #endregion

        #region methods

        internal override int GetCode(char ch)
        {
            return (-1);
        }

        internal override char[] GetChars(int code)
        {
            // The cast keeps only the low 16 bits, so 0x10041 gives 'A'.
            return new char[] { (char)code };
        }

        internal override byte[] GetBytes(string text)
        {
            byte[] result = null;
            if (text != null)
            {
                result = new byte[text.Length * 2];
                var count = this.GetBytes(text, result);
            }
            return result;
        }

        /// <summary>
        /// The buffer must hold at least twice text.Length bytes. For example, 'A' (0x0041) writes
        /// 0x00 then 0x41, and the method returns 2.
        /// </summary>
        internal override int GetBytes(string text, byte[] buffer)
        {

            var result = 0;
            if (text != null)
            {
                int index = 0;

                var length = text.Length;
                while (index < length)
                {
                    var charCode = (int)text[index];
                    buffer[2 * index] = (byte)((charCode >> 8) & 0x0ff);
                    buffer[2 * index + 1] = (byte)(charCode & 0x0ff);
                    ++index;
                }
                result = text.Length * 2;
            }
            return result;
        }

        internal override string GetString(byte[] data, int offset, int count)
        {
            return null;
        }

        #endregion
    }
}
