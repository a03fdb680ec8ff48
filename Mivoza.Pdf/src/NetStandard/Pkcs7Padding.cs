namespace Mivoza.Pdf.NetStandard
{
    internal class Pkcs7Padding
    {
        public Pkcs7Padding()
        {
        }
    #region PKCS7
        /// <summary>
        /// Fill byte array with PKCS7 padding values.
        ///
        /// returns the number of pad bytes in the block.
        /// </summary>
        internal int AddPadding(byte[] bytes, int offset)
        {
            // Every pad byte holds the pad length; for example, an offset of 12 in a 16-byte block
            // writes four bytes of 4. An offset equal to the length writes nothing and returns 0.
            byte code = (byte)(bytes.Length - offset);

            for (; offset < bytes.Length; offset++)
            {
                bytes[offset] = code;
            }

            return code;
        }

        /// <summary>
        /// Check that the passed in bytes are padded using PKCS7 padding.
        /// </summary>
        /// <param name="bytes">The byte array</param>
        /// <returns>The number of pad bytes</returns>
        internal int GetPaddingCount(byte[] bytes)
        {
            int count = bytes[bytes.Length - 1] & 0xff;

            // A count that does not fit inside the block is treated as the whole block being
            // padding.
            if (count < bytes.Length)
            {
                for (int i = 1; i <= count; i++)
                {
                    if (bytes[bytes.Length - i] != count)
                    {
                        // When a byte does not match, the count is reduced, but the loop keeps
                        // checking the remaining bytes against the updated count.
                        count = bytes.Length - i;
                    }
                }
            }
            else
            {
                count = bytes.Length;
            }

            return count;
        }
    #endregion
    }
}
