/*
 * Encrypts and decrypts PDF object data with AES in CBC mode and builds the matching encryption
 * dictionary. Keys are either 128-bit per-object keys from the base standard handler, or one
 * random 256-bit file key. For 256-bit keys, Initialize draws the file key. ComputeUserKey and
 * ComputeOwnerKey then hash the prepared passwords with random salts and wrap the file key under a
 * second hash, and ComputePermissions seals the permission flags under the file key.
 * RebuildCommand goes the other way, recovering the file key from stored values and a password.
 * Encrypt and Decrypt pick the key by KeySize; Decrypt reads the IV back from the first 16 bytes
 * of the data.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Security
{
  /// <summary>
  /// Class to handle security related properties and methods for AESV2 and AESV3 encryption types.
  /// </summary>
  public class PdfAesSecurityHandler : PdfStandardSecurityHandler
  {
    /// <summary>
    /// The 32-byte key shared by every object when KeySize is 256. Initialize sets it when writing
    /// and RebuildCommand sets it when reading; it is null before either runs.
    /// </summary>
    private byte[] fileEncryptionKey;
    /// <summary>
    /// Four fixed bytes passed to GetObjectEncryptionKey as the salt whenever KeySize is 128; the
    /// RC4 handler passes null in that place.
    /// </summary>
    private byte[] aesSalt = new byte[] {0x73, 0x41, 0x6C, 0x54};
    /// <summary>
    /// The file key encrypted under the user-password hash; GetEncryptionDictionary writes it as
    /// /UE.
    /// </summary>
    private byte[] userEncryptedKey;
    /// <summary>
    /// The file key encrypted under the owner-password hash; GetEncryptionDictionary writes it as
    /// /OE.
    /// </summary>
    private byte[] ownerEncryptedKey;
    /// <summary>
    /// Shared by ComputeUserKey and ComputeOwnerKey, each of which calls Init with its own hash
    /// before encrypting.
    /// </summary>
    private AesCbcNoPaddingCipher aesCipher;
    /// <summary>
    /// One encrypted AES block written as /Perms; it is set only on the 256-bit path of Initialize.
    /// </summary>
    private byte[] encryptedPermissions;
    /// <summary>
    /// Makes the password hashes go through ComputeStrongHash and sets the revision to 6. It
    /// changes the hashes only if set before Initialize, but GetEncryptionDictionary reads it
    /// whenever it is called.
    /// </summary>
    private bool useEnhancedPasswordValidation;
    /// <summary>
    /// Created only in the 256-bit branch of Initialize, and every Encrypt overload calls it.
    /// </summary>
    private IvRandomizer ivRandomizer;

    /// <summary>
    /// Initializes a new instance of the PdfAesSecurityHandler class using 128 bit encryption.
    /// </summary>
    public PdfAesSecurityHandler()
    {
      // Goes through the overriding setter, so the default is checked like any later value.
      KeySize = 128; // default value

      aesCipher = new AesCbcNoPaddingCipher();
    }

    /// <summary>
    /// Gets or sets a KeySize property.
    /// Valid values are 128 and 256.
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException">
    /// KeySize value is set to the value other than 128 or 256.
    /// </exception>
    public override int KeySize
    {
      get
      {
        return base.KeySize;
      }
      set
      {
        // test for valid key size
        if ((value != 128) && (value != 256))
        {
          // Any other size, such as 192, is refused before the base value changes.
          throw new ArgumentOutOfRangeException("KeySize", "Valid values for KeySize property are 128 and 256.");
        }
        base.KeySize = value;
      }
    }

    /// <summary>
    /// Sets UseEnhancedPasswordValidation property.
    /// </summary>
    public bool UseEnhancedPasswordValidation
    {
      set
      {
        useEnhancedPasswordValidation = value;
      }
    }

    internal override void Initialize(byte[] data)
    {
      // The 128-bit case leaves key setup to the base standard handler; only 256-bit keys use the
      // code below.
      if (base.KeySize == 128)
      {
        base.Initialize(data);
      }
      else
      {
        // create a file encryption key used for encrypting each object in the PDF document, 32 bytes long.
        ivRandomizer = new IvRandomizer();

        fileEncryptionKey = new byte[32];

        using (var random = RandomNumberGenerator.Create())
        {
          random.GetBytes(fileEncryptionKey);
        }

        // ComputeOwnerKey hashes in the userKey that ComputeUserKey stores, so these two calls
        // must keep this order; ComputePermissions needs only the file key.
        ComputeUserKey(fileEncryptionKey);
        ComputeOwnerKey(fileEncryptionKey);
        ComputePermissions(fileEncryptionKey);
      }
    }

    private void ComputeUserKey(byte[] fileKey)
    {
      var password = UserPassword;
      if (password == null)
        password = String.Empty;

      // A null password was turned into the empty string above. SASLprep normalizes the text
      // before UTF-8 encoding, so the hash input is the normalized form.
      string preparedPassword = SaslPrep.Prepare(password);
      byte[] passwordBytes = Encoding.UTF8.GetBytes(preparedPassword);

      // Only the first 127 UTF-8 bytes count: a 200-byte password keeps bytes 0-126. An empty
      // password gives keyLength 0, so only the salt bytes are hashed.
      var keyLength = passwordBytes.Length > 127 ? 127 : passwordBytes.Length;

      if (keyLength < passwordBytes.Length)
      {
        var buffer = new byte[keyLength];
        Buffer.BlockCopy(passwordBytes, 0, buffer, 0, keyLength);
        passwordBytes = buffer;
      }

      // Sixteen random salt bytes: bytes 0-7 go into the hash stored in /U, and bytes 8-15 into
      // the hash that becomes the AES key wrapping the file key.
      var salt = new byte[16];
      using (var random = RandomNumberGenerator.Create())
      {
        random.GetBytes(salt);
      }

      var data = new byte[keyLength + 8];
      Array.Copy(passwordBytes, 0, data, 0, keyLength);
      Array.Copy(salt, 0, data, keyLength, 8);

      var sha = new Sha256Hash();
      byte[] hash = sha.ComputeHash(data);

      // ComputeStrongHash takes the first hash as input; user hashes pass null where owner hashes
      // pass userKey.
      if (useEnhancedPasswordValidation)
      {
        hash = ComputeStrongHash(passwordBytes, hash, null);
      }

      // /U layout: the 32-byte SHA-256 hash at offsets 0-31, then all 16 salt bytes at 32-47. The
      // key salt therefore starts at offset 40, which is where RebuildCommand reads it.
      userKey = new byte[48];
      Array.Copy(hash, 0, userKey, 0, hash.Length);
      Array.Copy(salt, 0, userKey, hash.Length, salt.Length);

      data = new byte[keyLength + 8];

      Array.Copy(passwordBytes, 0, data, 0, keyLength);
      Array.Copy(salt, 8, data, keyLength, 8);

      hash = sha.ComputeHash(data);
      if (useEnhancedPasswordValidation)
      {
        hash = ComputeStrongHash(passwordBytes, hash, null);
      }

      // Zero IV and no padding: the 32-byte file key is exactly two AES blocks, so two
      // ProcessBlock calls cover all of it.
      var iv = new byte[16];
      aesCipher.Init(true, iv, hash);

      userEncryptedKey = new byte[32];
      aesCipher.ProcessBlock(fileKey, 0, userEncryptedKey, 0);
      aesCipher.ProcessBlock(fileKey, 16, userEncryptedKey, 16);
    }

    private void ComputeOwnerKey(byte[] fileKey)
    {
      var password = OwnerPassword;
      if (password == null)
        password = String.Empty;

      string preparedPassword = SaslPrep.Prepare(password);
      byte[] passwordBytes = Encoding.UTF8.GetBytes(preparedPassword);

      var keyLength = passwordBytes.Length > 127 ? 127 : passwordBytes.Length;

      if (keyLength < passwordBytes.Length)
      {
        var buffer = new byte[keyLength];
        Buffer.BlockCopy(passwordBytes, 0, buffer, 0, keyLength);
        passwordBytes = buffer;
      }

      var salt = new byte[16];
      using (var random = RandomNumberGenerator.Create())
      {
        random.GetBytes(salt);
      }

      // Owner hashes add the whole 48-byte userKey after the password and salt; a 10-byte password
      // gives 10 + 8 + 48 = 66 input bytes.
      var data = new byte[keyLength + 8 + userKey.Length];

      Array.Copy(passwordBytes, 0, data, 0, keyLength);
      Array.Copy(salt, 0, data, keyLength, 8);
      Array.Copy(userKey, 0, data, keyLength + 8, userKey.Length);

      var sha = new Sha256Hash();
      byte[] hash = sha.ComputeHash(data);

      if (useEnhancedPasswordValidation)
      {
        hash = ComputeStrongHash(passwordBytes, hash, userKey);
      }

      // Same 48-byte layout as /U: the hash, followed by the 16 salt bytes.
      ownerKey = new byte[48];
      Array.Copy(hash, 0, ownerKey, 0, hash.Length);
      Array.Copy(salt, 0, ownerKey, hash.Length, salt.Length);

      data = new byte[keyLength + 8 + userKey.Length];

      Array.Copy(passwordBytes, 0, data, 0, keyLength);
      Array.Copy(salt, 8, data, keyLength, 8);
      Array.Copy(userKey, 0, data, keyLength + 8, userKey.Length);

      hash = sha.ComputeHash(data);
      if (useEnhancedPasswordValidation)
      {
        hash = ComputeStrongHash(passwordBytes, hash, userKey);
      }

      var iv = new byte[16];
      aesCipher.Init(true, iv, hash);

      ownerEncryptedKey = new byte[32];
      aesCipher.ProcessBlock(fileKey, 0, ownerEncryptedKey, 0);
      aesCipher.ProcessBlock(fileKey, 16, ownerEncryptedKey, 16);
    }

    private void ComputePermissions(byte[] fileKey)
    {
      var permissions = new byte[16];

      // Widening the int to long sign-extends it, so negative flags fill the upper four bytes. For
      // example, -4 becomes the bytes FC FF FF FF FF FF FF FF, lowest byte first.
      long flags = (int)Permissions;

      int i;
      for (i = 0; i < 8; i++)
      {
        permissions[i] = (byte)((flags >> (8 * i)) & 0xFF);
      }

      // Byte 8 records EncryptMetadata as 'T' or 'F', and bytes 9-11 are the fixed letters a, d,
      // b. Bytes 12-15 are filled with random values below.
      permissions[8] = EncryptMetadata ? (byte)'T' : (byte)'F';

      permissions[9] = (byte)'a';
      permissions[10] = (byte)'d';
      permissions[11] = (byte)'b';

      var now = DateTime.Now;
      // Seeded from the current ticks plus 2; Next(256) yields 0-255, one value per remaining
      // byte.
      var random = new Random((int)now.Ticks + 2);

      for (int j = 12; j < permissions.Length; j++)
      {
        permissions[j] = (byte)(random.Next(256));
      }

      encryptedPermissions = new byte[16];

      // The 16 bytes are exactly one AES block, encrypted in ECB mode under the file key with no
      // IV.
      var permissionsCipher = new AesEcbCipher();
      permissionsCipher.Init(true, fileKey);

      permissionsCipher.ProcessBlock(permissions, 0, encryptedPermissions, 0);
    }

    internal override byte[] Encrypt(byte[] source, int objectNumber, int generationNumber)
    {
      // The IV starts from the GC memory count and from DateTime ticks plus Environment.TickCount.
      // In each half, byte k takes the value shifted right by 7-k bits, and ivRandomizer then
      // transforms all 16 bytes.
      var totalMemory = GC.GetTotalMemory(false);
      var now = DateTime.Now;
      var ticks = now.Ticks + Environment.TickCount;

      var iv = new byte[16];
      iv[0] = (byte)((totalMemory >> 7) & 0xFF);
      iv[1] = (byte)((totalMemory >> 6) & 0xFF);
      iv[2] = (byte)((totalMemory >> 5) & 0xFF);
      iv[3] = (byte)((totalMemory >> 4) & 0xFF);
      iv[4] = (byte)((totalMemory >> 3) & 0xFF);
      iv[5] = (byte)((totalMemory >> 2) & 0xFF);
      iv[6] = (byte)((totalMemory >> 1) & 0xFF);
      iv[7] = (byte)((totalMemory >> 0) & 0xFF);

      iv[8] = (byte)((ticks >> 7) & 0xFF);
      iv[9] = (byte)((ticks >> 6) & 0xFF);
      iv[10] = (byte)((ticks >> 5) & 0xFF);
      iv[11] = (byte)((ticks >> 4) & 0xFF);
      iv[12] = (byte)((ticks >> 3) & 0xFF);
      iv[13] = (byte)((ticks >> 2) & 0xFF);
      iv[14] = (byte)((ticks >> 1) & 0xFF);
      iv[15] = (byte)((ticks >> 0) & 0xFF);

      iv = ivRandomizer.Randomize(iv);

      // With 128-bit keys each object gets its own key from its object and generation numbers plus
      // aesSalt; with 256-bit keys every object uses fileEncryptionKey.
      var key = KeySize == 128 ? GetObjectEncryptionKey(objectNumber, generationNumber, aesSalt) : fileEncryptionKey;

      var cipher = new AesCbcCipher(true, key, iv);
      // Decrypt treats the first 16 bytes of stored data as the IV, so what gets stored must carry
      // this IV ahead of the ciphertext.
      return cipher.ProcessAll(source);
    }

    internal override byte[] Decrypt(byte[] source, int objectNumber, int generationNumber)
    {
      byte[] result = null;

      // Input of 16 bytes or fewer has no ciphertext after the IV and gives null, as does data
      // whose decryption throws below.
      if (source.Length > 16)
      {
        var iv = new byte[16];
        Array.Copy(source, 0, iv, 0, iv.Length);

        var data = new byte[source.Length - iv.Length];
        Array.Copy(source, iv.Length, data, 0, data.Length);

        var key = KeySize == 128 ? GetObjectEncryptionKey(objectNumber, generationNumber, aesSalt) : fileEncryptionKey;

        var decipher = new AesCbcCipher(false, key, iv);
        try
        {
          result = decipher.ProcessAll(data);
        }
        catch
        {
          // data that cannot be decrypted gives a null result
        }
      }

      return result;
    }

    /// <summary>
    /// Uses the same IV and key choice as the array overload but reads 1024 bytes at a time. Update
    /// may return null when it has nothing to emit, and Finish writes whatever block and padding
    /// remain.
    /// </summary>
    internal override void Encrypt(System.IO.Stream source, System.IO.Stream destination, int objectNumber, int generationNumber)
    {
      var totalMemory = GC.GetTotalMemory(false);
      var now = DateTime.Now;
      var ticks = now.Ticks + Environment.TickCount;

      var iv = new byte[16];
      iv[0] = (byte)((totalMemory >> 7) & 0xFF);
      iv[1] = (byte)((totalMemory >> 6) & 0xFF);
      iv[2] = (byte)((totalMemory >> 5) & 0xFF);
      iv[3] = (byte)((totalMemory >> 4) & 0xFF);
      iv[4] = (byte)((totalMemory >> 3) & 0xFF);
      iv[5] = (byte)((totalMemory >> 2) & 0xFF);
      iv[6] = (byte)((totalMemory >> 1) & 0xFF);
      iv[7] = (byte)((totalMemory >> 0) & 0xFF);

      iv[8] = (byte)((ticks >> 7) & 0xFF);
      iv[9] = (byte)((ticks >> 6) & 0xFF);
      iv[10] = (byte)((ticks >> 5) & 0xFF);
      iv[11] = (byte)((ticks >> 4) & 0xFF);
      iv[12] = (byte)((ticks >> 3) & 0xFF);
      iv[13] = (byte)((ticks >> 2) & 0xFF);
      iv[14] = (byte)((ticks >> 1) & 0xFF);
      iv[15] = (byte)((ticks >> 0) & 0xFF);

      iv = ivRandomizer.Randomize(iv);

      var key = KeySize == 128 ? GetObjectEncryptionKey(objectNumber, generationNumber, aesSalt) : fileEncryptionKey;

      var cipher = new AesCbcCipher(true, key, iv);

      var buffer = new byte[1024];
      int numberOfBytesRead;

      while ((numberOfBytesRead = source.Read(buffer, 0, buffer.Length)) > 0)
      {
        var cipherBytes = cipher.Update(buffer, 0, numberOfBytesRead);
        if (cipherBytes != null)
        {
          destination.Write(cipherBytes, 0, cipherBytes.Length);
        }
      }

      var paddingBytes = cipher.Finish();
      if (paddingBytes != null)
      {
        destination.Write(paddingBytes, 0, paddingBytes.Length);
      }
    }

    internal override Stream Encrypt(Stream source, int objectNumber, int generationNumber)
    {
      // The whole encrypted output is collected in this in-memory PdfBlockStream before it is
      // returned.
      var cipher = new PdfBlockStream();
      Encrypt(source, cipher, objectNumber, generationNumber);
      return cipher;
    }

    internal override Stream Decrypt(Stream source, int objectNumber, int generationNumber)
    {
      var decipher = new PdfBlockStream();

      // Needs a seekable stream for Length and Position. A stream of 16 bytes or less gives an
      // empty stream, not null as the array overload does.
      if (source.Length > 16)
      {
        // Rewinds so the IV is read from the start, whatever position the caller left the stream
        // at.
        source.Position = 0;

        var iv = new byte[16];
        source.Read(iv, 0, iv.Length);

        var key = KeySize == 128 ? GetObjectEncryptionKey(objectNumber, generationNumber, aesSalt) : fileEncryptionKey;

        var aesDecipher = new AesCbcCipher(false, key, iv);

        var buffer = new byte[1024];
        int numberOfBytesRead;

        while ((numberOfBytesRead = source.Read(buffer, 0, buffer.Length)) > 0)
        {
          var decipherBytes = aesDecipher.Update(buffer, 0, numberOfBytesRead);
          if (decipherBytes != null)
          {
            decipher.Write(decipherBytes, 0, decipherBytes.Length);
          }
        }

        var paddingBytes = aesDecipher.Finish();
        if (paddingBytes != null)
        {
          decipher.Write(paddingBytes, 0, paddingBytes.Length);
        }
      }
      return decipher;
    }

    /// <summary>
    /// Recovers fileEncryptionKey for a 256-bit document. It repeats the hashing of ComputeUserKey
    /// or ComputeOwnerKey with the key salt read from the stored value, then decrypts the wrapped
    /// key with that hash.
    /// </summary>
    internal void RebuildCommand(bool isUserPassword, byte[] userValue, byte[] userEncryptedValue, byte[] ownerValue, byte[] ownerEncryptedValue, byte[] permissionsValue)
    {
      var salt = new byte[8];
      var permissions = new byte[16];
      byte[] block = null;
      byte[] key = null;
      var password = isUserPassword ? UserPassword : OwnerPassword;

      if (password == null)
        password = String.Empty;

      string preparedPassword = SaslPrep.Prepare(password);
      byte[] passwordBytes = Encoding.UTF8.GetBytes(preparedPassword);
      var keyLength = passwordBytes.Length > 127 ? 127 : passwordBytes.Length;

      // These checks run before any copy. /U and /O need 48 bytes because the salt is read at
      // offsets 40-47, the wrapped key needs two 16-byte blocks, and /Perms needs one.
      if (userValue.Length < 48)
        throw new ArgumentException("The /U value must be at least 48 bytes long.", "userValue");

      if (!isUserPassword && ownerValue.Length < 48)
        throw new ArgumentException("The /O value must be at least 48 bytes long.", "ownerValue");

      if ((isUserPassword ? userEncryptedValue : ownerEncryptedValue).Length < 32)
        throw new ArgumentException("The encrypted file key must be at least 32 bytes long.", isUserPassword ? "userEncryptedValue" : "ownerEncryptedValue");

      if (permissionsValue.Length < 16)
        throw new ArgumentException("The /Perms value must be at least 16 bytes long.", "permissionsValue");

      // A longer /U is cut to 48 bytes, so the owner hash sees the same 48 bytes that
      // ComputeOwnerKey hashed.
      if (userValue.Length > 48)
      {
        var buffer = new byte[48];
        Buffer.BlockCopy(userValue, 0, buffer, 0, 48);
        userValue = buffer;
      }

      if (keyLength < passwordBytes.Length)
      {
        var buffer = new byte[keyLength];
        Buffer.BlockCopy(passwordBytes, 0, buffer, 0, keyLength);
        passwordBytes = buffer;
      }

      if (isUserPassword)
      {
        key = userEncryptedValue;
        // Bytes 40-47 are the key salt: the second half of the 16 salt bytes that follow the
        // 32-byte hash.
        Array.Copy(userValue, 40, salt, 0, 8);
        block = new byte[keyLength + 8];
        Array.Copy(passwordBytes, 0, block, 0, keyLength);
        Array.Copy(salt, 0, block, keyLength, 8);
      }
      else
      {
        key = ownerEncryptedValue;
        Array.Copy(ownerValue, 40, salt, 0, 8);
        block = new byte[keyLength + 8 + 48];
        Array.Copy(passwordBytes, 0, block, 0, keyLength);
        Array.Copy(salt, 0, block, keyLength, 8);
        Array.Copy(userValue, 0, block, keyLength + 8, 48);
      }

      var sha = new Sha256Hash();
      byte[] hash = sha.ComputeHash(block);

      // Revision 6 is what GetEncryptionDictionary writes when enhanced validation is on; any
      // other revision uses the single SHA-256 hash.
      if (Revision == 6)
      {
        if (isUserPassword)
          hash = ComputeStrongHash(passwordBytes, hash, null);
        else
          hash = ComputeStrongHash(passwordBytes, hash, userValue);
      }

      var iv = new byte[16];

      var keyDecipher = new AesCbcNoPaddingCipher();
      // Decrypts with the same zero IV and hash-derived key that ComputeUserKey or ComputeOwnerKey
      // used to wrap the file key.
      keyDecipher.Init(false, iv, hash);

      fileEncryptionKey = new byte[32];
      keyDecipher.ProcessBlock(key, 0, fileEncryptionKey, 0);
      keyDecipher.ProcessBlock(key, 16, fileEncryptionKey, 16);

      var permissionsDecipher = new AesEcbCipher();
      permissionsDecipher.Init(false, fileEncryptionKey);
      permissionsDecipher.ProcessBlock(permissionsValue, 0, permissions, 0);
    }

    internal override PdfCosDictionaryContainer GetEncryptionDictionary()
    {
      int revisionValue, versionValue;
      string cryptFilterMethod;
      if (KeySize == 256)
      {
        versionValue = 5;
        // The revision tells a reader whether ComputeStrongHash was applied to the password
        // hashes.
        revisionValue = useEnhancedPasswordValidation ? 6 : 5;
        cryptFilterMethod = "/AESV3";
      }
      else
      {
        versionValue = 4;
        revisionValue = 4;
        cryptFilterMethod = "/AESV2";
      }

      var dictionary = base.GetEncryptionDictionary();

      // These three fields are set only on the 256-bit path of Initialize; on the 128-bit path
      // they stay null and the entries are left out.
      if (ownerEncryptedKey != null)
        dictionary["/OE"] = new PdfCosString(ownerEncryptedKey);

      if (userEncryptedKey != null)
        dictionary["/UE"] = new PdfCosString(userEncryptedKey);

      if (encryptedPermissions != null)
        dictionary["/Perms"] = new PdfCosString(encryptedPermissions);

      dictionary["/V"] = new PdfCosNumber(versionValue);
      dictionary["/R"] = new PdfCosNumber(revisionValue);

      // Streams and strings both use the one crypt filter named /StdCF, defined under /CF below.
      dictionary["/StmF"] = new PdfCosName("/StdCF");
      dictionary["/StrF"] = new PdfCosName("/StdCF");

      var options = new PdfCosDictionary();
      options["/CFM"] = new PdfCosName(cryptFilterMethod);
      options["/AuthEvent"] = new PdfCosName("/DocOpen");
      // /Length holds the key size in bits, 128 or 256.
      options["/Length"] = new PdfCosNumber(KeySize);

      var value = new PdfCosDictionary();
      value["/StdCF"] = options;

      dictionary["/CF"] = value;

      // Written only when false, so its absence stands for true.
      if (!EncryptMetadata)
        dictionary["/EncryptMetadata"] = new PdfCosBoolean(false);

      return dictionary;
    }
  }
}
