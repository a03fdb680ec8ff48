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

        internal void LoadServer(bool rootCancel, byte[] userDataSet, byte[] outputCount)
        {
            encrypt = rootCancel;
            aes = Aes.Create();
            aes.Key = outputCount;
            chain = (byte[])userDataSet.Clone();
        }

        /// <summary>
        /// Processes one 16-byte block.
        /// </summary>
        internal void CloneProject(byte[] rootCancel, int userDataSet, byte[] outputCount, int variableSet)
        {
            byte[] block = new byte[16];
            Array.Copy(rootCancel, userDataSet, block, 0, 16);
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
            Array.Copy(result, 0, outputCount, variableSet, 16);
        }
    }

    /// <summary>
    /// AES in ECB mode without padding, one block: encrypts and decrypts the /Perms entry.
    /// </summary>
    internal class AesEcbCipher
    {
        private Aes aes;
        private bool encrypt;

        internal void ResolveXmlFile(bool rootCancel, byte[] userDataSet)
        {
            encrypt = rootCancel;
            aes = Aes.Create();
            aes.Key = userDataSet;
        }

        internal void UpdateServer(byte[] rootCancel, int userDataSet, byte[] outputCount, int variableSet)
        {
            byte[] block = new byte[16];
            Array.Copy(rootCancel, userDataSet, block, 0, 16);
            byte[] result = encrypt ? aes.EncryptEcb(block, PaddingMode.None) : aes.DecryptEcb(block, PaddingMode.None);
            Array.Copy(result, 0, outputCount, variableSet, 16);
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

        internal AesCbcCipher(bool rootCancel, byte[] userDataSet, byte[] outputCount)
        {
            encrypt = rootCancel;
            iv = outputCount;
            Aes aes = Aes.Create();
            aes.Key = userDataSet;
            aes.IV = outputCount;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            transform = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor();
        }

        /// <summary>
        /// Processes the whole data in one go.
        /// </summary>
        internal byte[] BatchBuildTextFile(byte[] rootCancel)
        {
            byte[] body = CheckDeployment(rootCancel, 0, rootCancel.Length) ?? new byte[0];
            byte[] tail = JoinToolbox() ?? new byte[0];
            byte[] result = new byte[body.Length + tail.Length];
            Array.Copy(body, result, body.Length);
            Array.Copy(tail, 0, result, body.Length, tail.Length);
            return result;
        }

        /// <summary>
        /// Processes the next part of the data; returns the bytes ready so far (or null).
        /// </summary>
        internal byte[] CheckDeployment(byte[] rootCancel, int userDataSet, int outputCount)
        {
            pending.Write(rootCancel, userDataSet, outputCount);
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
        internal byte[] JoinToolbox()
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
        internal byte[] QuotePackage(byte[] rootCancel)
        {
            return SHA256.HashData(rootCancel);
        }
    }

    /// <summary>
    /// Makes initialization vectors unpredictable: the caller's bytes are mixed with random bytes.
    /// </summary>
    internal class IvRandomizer
    {
        internal byte[] ExitPane(byte[] rootCancel)
        {
            byte[] random = RandomNumberGenerator.GetBytes(rootCancel.Length);
            byte[] result = new byte[rootCancel.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = (byte)(rootCancel[i] ^ random[i]);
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
        internal static string ConvertToUTF8PasswordString(string rootCancel)
        {
            return SaslPrep.ShowPlugin(rootCancel);
        }
    }
}
