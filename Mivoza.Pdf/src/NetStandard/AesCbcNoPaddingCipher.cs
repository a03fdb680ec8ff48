using System;
using System.Security.Cryptography;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// AES-256 in CBC mode without padding, block by block: wraps and unwraps the file key (/UE, /OE).
    /// </summary>
    internal class AesCbcNoPaddingCipher
    {
        private Aes aes;
        private byte[] chain;
        private bool encrypt;

        internal void Init(bool forEncryption, byte[] iv, byte[] key)
        {
            encrypt = forEncryption;
            aes = Aes.Create();
            aes.Key = key;
            chain = (byte[])iv.Clone();
        }

        /// <summary>
        /// Processes one 16-byte block.
        /// </summary>
        internal void ProcessBlock(byte[] input, int inputOffset, byte[] output, int outputOffset)
        {
            byte[] block = new byte[16];
            Array.Copy(input, inputOffset, block, 0, 16);
            byte[] result;
            if (encrypt)
            {
                result = aes.EncryptCbc(block, chain, PaddingMode.None);
                chain = result;
            }
            else
            {
                result = aes.DecryptCbc(block, chain, PaddingMode.None);
                chain = block;
            }
            Array.Copy(result, 0, output, outputOffset, 16);
        }
    }

    /// <summary>
    /// AES in ECB mode without padding, one block: encrypts and decrypts the /Perms entry.
    /// </summary>
    internal class AesEcbCipher
    {
        private Aes aes;
        private bool encrypt;

        internal void Init(bool forEncryption, byte[] key)
        {
            encrypt = forEncryption;
            aes = Aes.Create();
            aes.Key = key;
        }

        internal void ProcessBlock(byte[] input, int inputOffset, byte[] output, int outputOffset)
        {
            byte[] block = new byte[16];
            Array.Copy(input, inputOffset, block, 0, 16);
            byte[] result = encrypt ? aes.EncryptEcb(block, PaddingMode.None) : aes.DecryptEcb(block, PaddingMode.None);
            Array.Copy(result, 0, output, outputOffset, 16);
        }
    }

    /// <summary>
    /// AES in CBC mode with PKCS#7 padding for strings and streams. Encryption writes the IV
    /// first, as PDF requires; decryption takes the IV from the caller.
    /// </summary>
    internal class AesCbcCipher
    {
        private ICryptoTransform transform;
        private bool encrypt;
        private byte[] iv;
        private bool ivWritten;
        private System.IO.MemoryStream pending = new System.IO.MemoryStream();

        internal AesCbcCipher(bool forEncryption, byte[] key, byte[] initializationVector)
        {
            encrypt = forEncryption;
            iv = initializationVector;
            Aes aes = Aes.Create();
            aes.Key = key;
            aes.IV = initializationVector;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            transform = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor();
        }

        /// <summary>
        /// Processes the whole data in one go.
        /// </summary>
        internal byte[] ProcessAll(byte[] data)
        {
            byte[] body = Update(data, 0, data.Length) ?? new byte[0];
            byte[] tail = Finish() ?? new byte[0];
            byte[] result = new byte[body.Length + tail.Length];
            Array.Copy(body, result, body.Length);
            Array.Copy(tail, 0, result, body.Length, tail.Length);
            return result;
        }

        /// <summary>
        /// Processes the next part of the data; returns the bytes ready so far (or null).
        /// </summary>
        internal byte[] Update(byte[] input, int offset, int count)
        {
            pending.Write(input, offset, count);
            int whole = (int)(pending.Length / 16) * 16;
            // A decryptor keeps the last block back: it carries the padding removed at the end.
            if (!encrypt && whole == pending.Length)
            {
                whole -= 16;
            }
            if (whole <= 0)
            {
                return null;
            }
            byte[] data = pending.ToArray();
            byte[] output = new byte[whole];
            int written = transform.TransformBlock(data, 0, whole, output, 0);
            pending.SetLength(0);
            pending.Write(data, whole, data.Length - whole);
            return Prefix(output, written);
        }

        /// <summary>
        /// Finishes (padding); returns the last bytes (or null).
        /// </summary>
        internal byte[] Finish()
        {
            byte[] data = pending.ToArray();
            pending.SetLength(0);
            byte[] last = transform.TransformFinalBlock(data, 0, data.Length);
            return Prefix(last, last.Length);
        }

        private byte[] Prefix(byte[] data, int count)
        {
            int start = encrypt && !ivWritten ? iv.Length : 0;
            if (count == 0 && start == 0)
            {
                return null;
            }
            byte[] result = new byte[start + count];
            if (start > 0)
            {
                Array.Copy(iv, result, start);
                ivWritten = true;
            }
            Array.Copy(data, 0, result, start, count);
            return result;
        }
    }

    /// <summary>
    /// SHA-256 of a byte array.
    /// </summary>
    internal class Sha256Hash
    {
        internal byte[] ComputeHash(byte[] data)
        {
            return SHA256.HashData(data);
        }
    }

    /// <summary>
    /// Makes initialization vectors unpredictable: the caller's bytes are mixed with random bytes.
    /// </summary>
    internal class IvRandomizer
    {
        internal byte[] Randomize(byte[] iv)
        {
            byte[] random = RandomNumberGenerator.GetBytes(iv.Length);
            byte[] result = new byte[iv.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = (byte)(iv[i] ^ random[i]);
            }
            return result;
        }
    }

    /// <summary>
    /// Encodings of passwords: PDFDocEncoding-compatible Latin-1 for RC4 and AES-128, SASLprep for AES-256.
    /// </summary>
    internal static class EncodingHelper
    {
        internal static readonly System.Text.Encoding PasswordEncoding = System.Text.Encoding.Latin1;
    }

    internal static class PasswordHelper
    {
        /// <summary>
        /// Prepares an AES-256 password (SASLprep) before it is UTF-8 encoded.
        /// </summary>
        internal static string ConvertToUTF8PasswordString(string password)
        {
            return SaslPrep.Prepare(password);
        }
    }
}
