using System;

namespace Mivoza.Pdf.Core.Security
{
    /// <summary>
    /// A message digest over System.Security.Cryptography.
    /// </summary>
    internal abstract class HashAlgorithm
    {
        protected abstract System.Security.Cryptography.HashAlgorithm Create();

        internal byte[] ComputeHash(byte[] data)
        {
            return ComputeHash(data, 0, data.Length);
        }

        internal byte[] ComputeHash(byte[] data, int offset, int count)
        {
            using (System.Security.Cryptography.HashAlgorithm algorithm = Create())
            {
                return algorithm.ComputeHash(data, offset, count);
            }
        }

        /// <summary>
        /// Resets the digest; every ComputeHash starts afresh, so there is no state to clear.
        /// </summary>
        internal void Initialize()
        {
        }
    }

    /// <summary>
    /// MD5 (used by the RC4 and AES-128 key derivation).
    /// </summary>
    internal class MD5 : HashAlgorithm
    {
        protected override System.Security.Cryptography.HashAlgorithm Create() => System.Security.Cryptography.MD5.Create();
    }

    /// <summary>
    /// SHA-256.
    /// </summary>
    internal class SHA256Hash : HashAlgorithm
    {
        protected override System.Security.Cryptography.HashAlgorithm Create() => System.Security.Cryptography.SHA256.Create();
    }

    /// <summary>
    /// SHA-384 or SHA-512, chosen by the bit size.
    /// </summary>
    internal class SHA512Hash : HashAlgorithm
    {
        private int bits;

        internal SHA512Hash(int bits)
        {
            this.bits = bits;
        }

        protected override System.Security.Cryptography.HashAlgorithm Create()
        {
            return bits == 384 ? System.Security.Cryptography.SHA384.Create() : System.Security.Cryptography.SHA512.Create();
        }
    }

    /// <summary>
    /// AES-128 in CBC mode without padding, one 16-byte block at a time (the revision 6 hash).
    /// </summary>
    internal class AESSymmetricKey
    {
        private System.Security.Cryptography.Aes aes;
        private byte[] chain;
        private bool encrypt;

        internal void LoadKey(bool encrypt, byte[] iv, byte[] key)
        {
            this.encrypt = encrypt;
            aes = System.Security.Cryptography.Aes.Create();
            aes.Key = key;
            chain = (byte[])iv.Clone();
        }

        /// <summary>
        /// Processes the block at inOffset into output at outOffset; returns the byte count (16).
        /// </summary>
        internal int Encrypt(byte[] input, int inOffset, byte[] output, int outOffset)
        {
            byte[] block = new byte[16];
            Array.Copy(input, inOffset, block, 0, 16);
            byte[] result;
            if (encrypt)
            {
                result = aes.EncryptCbc(block, chain, System.Security.Cryptography.PaddingMode.None);
                chain = result;
            }
            else
            {
                result = aes.DecryptCbc(block, chain, System.Security.Cryptography.PaddingMode.None);
                chain = block;
            }
            Array.Copy(result, 0, output, outOffset, 16);
            return 16;
        }
    }
}
