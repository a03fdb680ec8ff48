/*
 * Symmetric encryption and decryption plus hashing, keyed either by raw key bytes or by a password
 * and salt, for strings, byte arrays and files. Every algorithm parameter defaults to null.
 */
using System.Security.Cryptography;

namespace VelnoVel.Mobile.Core.Security
{
    public interface ICryptographer
    {
        /// <summary>
        /// Derives key bytes from a password and salt; the default of 16 bytes gives a 128-bit key.
        /// </summary>
        byte[] ComputeEncryptionKey(string password, string salt, int keySizeInBytes = 16);

        /// <summary>
        /// Hashes the text and returns the digest as a string.
        /// </summary>
        string ComputeHash(string dataToHash, HashAlgorithm algorithm = null);

        string Decrypt(string dataToDecrypt, string password, string salt, SymmetricAlgorithm algorithm = null);

        string Decrypt(string dataToDecrypt, byte[] key, SymmetricAlgorithm algorithm = null);

        /// <summary>
        /// Ciphertext can arrive as a string or as bytes, but the plaintext always comes back as a
        /// string.
        /// </summary>
        string Decrypt(byte[] dataToDecrypt, byte[] key, SymmetricAlgorithm algorithm = null);

        /// <summary>
        /// File decryption takes source and target paths and returns a string, while EncryptFile
        /// returns nothing.
        /// </summary>
        string DecryptFile(string fileToDecrypt, string decryptedFile, string password, string salt, SymmetricAlgorithm algorithm = null);

        string DecryptFile(string fileToDecrypt, string decryptedFile, byte[] key, SymmetricAlgorithm algorithm = null);

        string Encrypt(string dataToEncrypt, string password, string salt, SymmetricAlgorithm algorithm = null);

        string Encrypt(string dataToEncrypt, byte[] key, SymmetricAlgorithm algorithm = null);

        /// <summary>
        /// All three Encrypt overloads return ciphertext as a string, even for byte input.
        /// </summary>
        string Encrypt(byte[] dataToEncrypt, byte[] key, SymmetricAlgorithm algorithm = null);

        void EncryptFile(string fileToEncrypt, string encryptedFile, string password, string salt, SymmetricAlgorithm algorithm = null);

        /// <summary>
        /// The key-bytes form skips derivation, so the key must come from ComputeEncryptionKey or
        /// elsewhere.
        /// </summary>
        void EncryptFile(string fileToEncrypt, string encryptedFile, byte[] key, SymmetricAlgorithm algorithm = null);
    }
}
