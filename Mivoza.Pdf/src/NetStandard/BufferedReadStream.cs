/*
 * Wraps a seekable stream with a 64 KiB read-ahead window. m_BufferStartPosition is the
 * base-stream offset of the window's first byte, m_BufferPosition is the read cursor inside it,
 * and m_EndBufferLength is how many bytes of it are valid. Position is derived from these fields.
 * Each refill leaves the base stream just past the window, and Read, ReadByte and Peek rely on
 * that when the window runs out. Writes, SetLength and Flush go straight to the base stream. Small
 * static name constants share the file.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;


namespace Mivoza.Pdf.NetStandard
{
  #region BufferedReadStream

  internal class BufferedReadStream : PdfStream
  {
    private Stream m_BaseStream;
    private byte[] m_Buffer;
    private int m_EndBufferLength;
    private int m_BufferPosition;
    /// <summary>
    /// Base-stream offset of m_Buffer[0]; the logical position is this plus m_BufferPosition.
    /// </summary>
    private long m_BufferStartPosition;

    internal BufferedReadStream(Stream stream)
    {
      m_BaseStream = stream;
      m_BufferPosition = 0;
      // The first window is read from wherever the base stream stands when the wrapper is built.
      m_BufferStartPosition = stream.Position;
      m_Buffer = new byte[65536];
      m_EndBufferLength = stream.Read(m_Buffer, 0, m_Buffer.Length);
    }

    public override long Length
    {
      get
      {
        return m_BaseStream.Length;
      }
    }

    public override long Position
    {
      get
      {
        return m_BufferStartPosition + m_BufferPosition;
      }
      set
      {
        if (value != Position)
        {
          // Moving back to the window's start only resets the cursor, with no re-read.
          if (value == m_BufferStartPosition)
            m_BufferPosition = 0;
          else if (value < m_BufferStartPosition)
          {
            //need read stream from new position            
            m_BaseStream.Position = value;
            // The start is taken from the base stream so the window matches where it actually
            // landed.
            m_BufferStartPosition = m_BaseStream.Position;
            m_BufferPosition = 0;
            m_EndBufferLength = m_BaseStream.Read(m_Buffer, 0, m_Buffer.Length);
          }
          else
          {
            // A target inside the valid window just moves the cursor; example: start 1000 and
            // target 5000 give cursor 4000.
            if (value - m_BufferStartPosition < m_EndBufferLength)
              m_BufferPosition = (int)(value - m_BufferStartPosition);
            else
            {//read new data from stream
              m_BaseStream.Position = value;
              m_BufferStartPosition = m_BaseStream.Position;
              m_BufferPosition = 0;
              m_EndBufferLength = m_BaseStream.Read(m_Buffer, 0, m_Buffer.Length);
            }
          }
        }
      }
    }

    public override bool CanRead
    {
      get
      {
        return m_BaseStream.CanRead;
      }
    }

    public override bool CanWrite
    {
      get
      {
        return m_BaseStream.CanWrite;
      }
    }

    public override bool CanSeek
    {
      get
      {
        return m_BaseStream.CanSeek;
      }
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
      // The part still in the window is copied first, at most the bytes left in it.
      int copy_count = count < m_EndBufferLength - m_BufferPosition ? count : m_EndBufferLength - m_BufferPosition;
      Array.Copy(m_Buffer, m_BufferPosition, buffer, offset, copy_count);
      m_BufferPosition += copy_count;
      count -= copy_count;
      offset += copy_count;

      bool updated = false;
      if (count > 0)
      {
        // The rest comes straight from the base stream, which stands just past the window, so
        // these bytes follow the copied ones.
        copy_count += m_BaseStream.Read(buffer, offset, count);
        updated = true;
      }
      else if (m_BufferPosition == m_EndBufferLength)
      {
        // The window was used up exactly, so the base stream is placed at the byte after it before
        // refilling.
        m_BaseStream.Position = m_BufferStartPosition + m_EndBufferLength;
        updated = true;
      }

      if (updated)
      {        
        // The refill starts where the base stream now stands, after any bytes read directly above.
        m_BufferStartPosition = m_BaseStream.Position;
        m_BufferPosition = 0;
        m_EndBufferLength = m_BaseStream.Read(m_Buffer, 0, m_Buffer.Length);
      }

      return copy_count;
    }

    public override int ReadByte()
    {
      // When the window is used up it slides forward by its own length; a refill that gets 0 bytes
      // makes the call return -1.
      if (m_BufferPosition == m_EndBufferLength)
      {
        m_BufferStartPosition += m_EndBufferLength;
        m_BaseStream.Position = m_BufferStartPosition;
        m_BufferPosition = 0;
        m_EndBufferLength = m_BaseStream.Read(m_Buffer, 0, m_Buffer.Length);
      }

      if (m_BufferPosition < m_EndBufferLength)
        return m_Buffer[m_BufferPosition++];

      return -1;
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
      // Writes do not touch the read window.
      m_BaseStream.Write(buffer, offset, count);
    }

    public override void WriteByte(byte value)
    {
      m_BaseStream.WriteByte(value);
    }

    public override void SetLength(long value)
    {
      m_BaseStream.SetLength(value);
    }

    public override void Flush()
    {
      m_BaseStream.Flush();
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
      switch (origin)
      {
        case SeekOrigin.Begin:
          Position = offset;
          break;
        case SeekOrigin.Current:
          Position += offset;
          break;
        case SeekOrigin.End:
          Position = m_BaseStream.Length + offset;
          break;
      }
      return Position;
    }
    

    /// <summary>
    /// Reads one line into buf, including its end of CR, LF or CR LF, and returns the byte count; a
    /// line longer than buf is cut at buf.Length and continues on the next call.
    /// </summary>
    internal int ReadLine(byte[] buf)
    {
      //read stream until line end
      int count = 0;
      int data = 0;
      while (count < buf.Length && data != -1)
      {
        data = ReadByte();
        buf[count] = (byte)data;
        count++;

        // A CR ends the line even without a following LF; setting data to 10 only ends the loop
        // and does not consume the next byte.
        if (data == 13)
        {
          //either \r\n or line end - \r
          data = Peek();
          // CR LF is taken as one line end only if buf has room for the LF; otherwise the LF is
          // left for the next call.
          if (data == 10 && count < buf.Length)
          {
            data = ReadByte();
            buf[count] = (byte)data;
            count++;
          }
          else
            data = 10;
        }

        if (data == 10)
        {
          //end of line
          break;
        }
      }
      

      return count;
    }

    public override int Peek()
    {
      int value = -1;

      // Returns the next byte without moving Position, from the window when possible.
      if (m_BufferPosition < m_EndBufferLength)
      {
        value = m_Buffer[m_BufferPosition];
      }
      else
      {
        // The window is used up and the base stream already stands at the next byte, so it is read
        // and the position restored.
        long position = m_BaseStream.Position;
        value = m_BaseStream.ReadByte();
        if(value != -1)
          m_BaseStream.Position = position;
      }

      return value;
    }
  }

  #endregion

  #region InternalNames

  /// <summary>
  /// Name objects created once as static fields and shared by every user.
  /// </summary>
  internal class InternalNames
  {
    internal static PdfCosName StructureElements = new RawCosName("/XFSPDF:StructureElements");
    internal static PdfCosName Type = new RawCosName("/XFSPDF:Type");
    internal static PdfCosName TrueTypeParser = new RawCosName("/XFSPDF:TrueTypeParser");
    internal static PdfCosName AnnotationsLayer = new RawCosName("/AnnotationsLayer");
    internal static PdfCosName FormFieldsLayer = new RawCosName("/FormFieldsLayer");
  }

  #endregion
}
