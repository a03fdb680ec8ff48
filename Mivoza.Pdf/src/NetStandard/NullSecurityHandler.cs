using System.IO;
using Mivoza.Pdf.Core.Security;

namespace Mivoza.Pdf.NetStandard
{
  internal class NullSecurityHandler : PdfSecurityHandler
  {
    public NullSecurityHandler()
    {
      // do nothing
    }

    /// <summary>
    /// Returns the data unchanged.
    /// </summary>
    internal override byte[] Encrypt(byte[] source, int objectNumber, int generationNumber)
    {
      return source;
    }

    /// <summary>
    /// Returns the data unchanged.
    /// </summary>
    internal override byte[] Decrypt(byte[] source, int objectNumber, int generationNumber) { return source; }

    /// <summary>
    /// Copies the source data to the destination unchanged.
    /// </summary>
    internal override void Encrypt(Stream source, Stream destination, int objectNumber, int generationNumber)
    {
      var buffer = new byte[65536];
      {
        int numberOfBytesRead = source.Read(buffer, 0, buffer.Length);

        while (numberOfBytesRead > 0)
        {
          destination.Write(buffer, 0, numberOfBytesRead);
          numberOfBytesRead = source.Read(buffer, 0, buffer.Length);
        }
      }
    }

    /// <summary>
    /// Returns the source stream unchanged.
    /// </summary>
    internal override Stream Encrypt(Stream source, int objectNumber, int generationNumber)
    {
      return source;
    }

    /// <summary>
    /// Returns the source stream unchanged.
    /// </summary>
    internal override Stream Decrypt(Stream source, int objectNumber, int generationNumber)
    {
      return source;
    }
  }
}
