using System;
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Core
{
  /// <summary>
  /// Base of the library's seekable streams: adds peeking, copying out and cloning to Stream.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public abstract class PdfStream : Stream
  {
    /// <summary>
    /// Returns the next byte without moving the position, or -1 at the end.
    /// </summary>
    public virtual int Peek()
    {
      int value = ReadByte();
      if (value != -1)
      {
        Position--;
      }
      return value;
    }

    /// <summary>
    /// Writes the whole content, from the start, to the given stream.
    /// </summary>
    public virtual void WriteTo(Stream stream)
    {
      long position = Position;
      Position = 0;
      CopyTo(stream);
      Position = position;
    }

    /// <summary>
    /// Returns a copy of the content positioned at the start.
    /// </summary>
    public virtual PdfStream Clone()
    {
      PdfBlockStream clone = new PdfBlockStream();
      WriteTo(clone);
      clone.Position = 0;
      return clone;
    }

    /// <summary>
    /// Returns the whole content as a byte array.
    /// </summary>
    public virtual byte[] ToArray()
    {
      MemoryStream memory = new MemoryStream();
      WriteTo(memory);
      return memory.ToArray();
    }
  }
}
