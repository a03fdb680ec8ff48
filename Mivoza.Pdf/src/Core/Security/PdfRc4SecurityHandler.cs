/*
 * Encrypts and decrypts PDF object data with RC4 under a per-object key, and writes an encryption
 * dictionary whose version and revision depend on the key size and EncryptMetadata. Each call
 * first derives the object's key from the base handler and runs SetupRC4 to reset the shared
 * stateRC4 table. Then the base EncryptRC4 handles arrays and ApplyRC4 handles streams. Since RC4
 * XORs the data with a key stream, decryption is the same operation.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Core.Security
{
  public class PdfRc4SecurityHandler : PdfStandardSecurityHandler
  {
    /// <summary>
    /// Instantiates a new instace of the RC4SecurityHandler with default encryption - 128 bit.
    /// </summary>
    public PdfRc4SecurityHandler()
    {
      KeySize = 128; // default value
    }

    /// <summary>
    /// Gets or sets a size of encryption key.
    /// Valid values are 40, 48, 56, 64, 72, 80, 88, 96, 104, 112, 120 and 128.
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException">
    /// KeySize value is set to the value other than 40, 48, 56, 64, 72, 80, 88, 96, 104, 112, 120, 128.
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// When EncryptMetadata is false the only valid value for KeySize property is 128.
    /// </exception>
    public override int KeySize
    {
      get
      {
        return base.KeySize;
      }
      set
      {
        // check for valid key size
        if ((value < 40 || value > 128) || ((value % 8) != 0))
        {
          throw new ArgumentOutOfRangeException("KeySize", "Valid values for KeySize property are 40, 48, 56, 64, 72, 80, 88, 96, 104, 112, 120 and 128.");
        }

        // Only 40 is refused here, and EncryptMetadata is read as it stands right now, so a later
        // change to it is not checked against the key size.
        if (!EncryptMetadata && value == 40)
        {
          throw new ArgumentOutOfRangeException("KeySize", "When EncryptMetadata is false the only valid value for KeySize property is 128.");
        }

        base.KeySize = value;
      }
    }

    /// <summary>
    /// RC4 output loop. n1 and n2 start at 0 on each call and stateRC4 changes as bytes pass, so
    /// SetupRC4 must run right before each use, as every caller in this class does.
    /// </summary>
    private void ApplyRC4(Stream source, Stream destination)
    {
      int n1 = 0;
      int n2 = 0;

      int currentByte;
      while ((currentByte = source.ReadByte()) != -1)
      {
        n1 = n1 + 1 & 0xFF;
        n2 = this.stateRC4[n1] + n2 & 0xFF;
        byte temp = this.stateRC4[n1];
        this.stateRC4[n1] = this.stateRC4[n2];
        this.stateRC4[n2] = temp;
        currentByte ^= this.stateRC4[this.stateRC4[n1] + this.stateRC4[n2] & 0xFF];
        destination.WriteByte((byte)currentByte);
      }
    }

    private PdfStream ApplyRC4(Stream source)
    {
      var pdfStream = new PdfBlockStream();
      ApplyRC4(source, pdfStream);
      return pdfStream;
    }

    internal override byte[] Encrypt(byte[] source, int objectNumber, int generationNumber)
    {
      // RC4 object keys take no extra salt, unlike the AES handler's aesSalt.
      byte[] objectKey = GetObjectEncryptionKey(objectNumber, generationNumber, null);
      SetupRC4(objectKey, 0, objectKey.Length);
      var buffer = new byte[source.Length];
      EncryptRC4(source, 0, source.Length, buffer);
      return buffer;
    }

    /// <summary>
    /// Same steps as Encrypt: XOR with the same key stream restores the original bytes.
    /// </summary>
    internal override byte[] Decrypt(byte[] source, int objectNumber, int generationNumber)
    {
      byte[] objectKey = GetObjectEncryptionKey(objectNumber, generationNumber, null);
      SetupRC4(objectKey, 0, objectKey.Length);
      var buffer = new byte[source.Length];
      EncryptRC4(source, 0, source.Length, buffer);
      return buffer;
    }

    internal override void Encrypt(Stream source, Stream destination, int objectNumber, int generationNumber)
    {
      byte[] objectKey = GetObjectEncryptionKey(objectNumber, generationNumber, null);
      SetupRC4(objectKey, 0, objectKey.Length);
      ApplyRC4(source, destination);
    }

    internal override Stream Encrypt(Stream source, int objectNumber, int generationNumber)
    {
      byte[] objectKey = GetObjectEncryptionKey(objectNumber, generationNumber, null);
      SetupRC4(objectKey, 0, objectKey.Length);
      return ApplyRC4(source);
    }

    internal override Stream Decrypt(Stream source, int objectNumber, int generationNumber)
    {
      var objectKey = GetObjectEncryptionKey(objectNumber, generationNumber, null);
      SetupRC4(objectKey, 0, objectKey.Length);
      return ApplyRC4(source);
    }

    internal override PdfCosDictionaryContainer GetEncryptionDictionary()
    {
      var length = KeySize;

      int revisionValue, versionValue;

      // EncryptMetadata false forces V4 R4 with a crypt filter. Otherwise 40 bits gives V1 R2, and
      // 48-128 bits give V2 R3.
      if (!EncryptMetadata)
      {
        versionValue = 4;
        revisionValue = 4;
      }
      else
      {
        if (KeySize == 40)
        {
          versionValue = 1;
          revisionValue = 2;
        }
        else
        {
          versionValue = 2;
          revisionValue = 3;
        }
      }

      var funcs = base.GetEncryptionDictionary();

      funcs["/O"] = new PdfCosString(ownerKey);
      funcs["/U"] = new PdfCosString(userKey);
      funcs["/P"] = new PdfCosNumber((int)Permissions);
      funcs["/V"] = new PdfCosNumber(versionValue);
      funcs["/R"] = new PdfCosNumber(revisionValue);

      // Only the V4 case declares crypt filters: /CFM /V2 with /Length set to the key size in
      // bits.
      if (versionValue == 4 && revisionValue == 4)
      {
        funcs["/StmF"] = new PdfCosName("/StdCF");
        funcs["/StrF"] = new PdfCosName("/StdCF");

        var options = new PdfCosDictionary();
        options["/CFM"] = new PdfCosName("/V2");
        options["/AuthEvent"] = new PdfCosName("/DocOpen");
        options["/Length"] = new PdfCosNumber(length);

        var value = new PdfCosDictionary();
        value["/StdCF"] = options;

        funcs["/CF"] = value;

        if (!EncryptMetadata)
        {
          funcs["/EncryptMetadata"] = new PdfCosBoolean(false);
        }
      }

      return funcs;
    }
  }
}
