using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Core.Security
{
  /// <summary>
  /// Base class for handling data security including encryption and decryption.
  /// </summary>
  public abstract class PdfSecurityHandler
  {
    protected byte[] documentID;

    /// <summary>
    /// Instantiates base class.
    /// </summary>
    public PdfSecurityHandler() { }

    /// <summary>
    /// Sets the document ID.
    /// </summary>
    internal byte[] DocumentId
    {
      set
      {
        documentID = value;
      }
    }

    internal virtual void InitializeKeys()
    {
      // do nothing
    }

    /// <summary>
    /// Encrypts data using specific key for the object.
    /// </summary>
    internal virtual byte[] Encrypt(byte[] source, int objectNumber, int generationNumber)
    {
      // do nothing
      return null;
    }

    /// <summary>
    /// Decrypts data using specific key for the object.
    /// </summary>
    internal virtual byte[] Decrypt(byte[] source, int objectNumber, int generationNumber)
    {
      // do nothing
      return null;
    }

    /// <summary>
    /// Encrypts data using specific key for the object.
    /// </summary>
    internal virtual void Encrypt(Stream source, Stream destination, int objectNumber, int generationNumber)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Encrypts data using specific key for the object.
    /// </summary>
    internal virtual Stream Encrypt(Stream source, int objectNumber, int generationNumber)
    {
      // do nothing
      return null;
    }

    /// <summary>
    /// Decrypts data using specific key for the object.
    /// </summary>
    internal virtual Stream Decrypt(Stream source, int objectNumber, int generationNumber)
    {
      // do nothing
      return null;
    }

    /// <summary>
    /// Gets the encryption dictionary of the security handler.
    /// </summary>
    internal virtual PdfCosDictionaryContainer GetEncryptionDictionary()
    {
      // do nothing
      return null;
    }
  }
}
