/*
 * Presents an int array as a seekable byte stream of four bytes per element. Length and Position
 * are counted in bytes, not elements. Read copies raw memory with Buffer.BlockCopy, so the byte
 * order within each int follows the platform's in-memory layout. Write, SetLength and Flush do
 * nothing, and Seek and the Position setter clamp instead of throwing.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Core
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class PdfArgbStream : PdfStream
  {
    private int[] m_Buffer;
    /// <summary>
    /// Byte offset into the array, kept from 0 to four times the element count by Seek.
    /// </summary>
    private long m_Position;
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public int[] Buffer
    {
      get
      {
        return m_Buffer;
      }
    }

    public override long Length
    {
      get
      {
        return m_Buffer.Length * 4;
      }
    }

    public override long Position
    {
      get
      {
        return m_Position;
      }
      set
      {
        // Values past the end are clamped to the byte length.
        m_Position = value <= m_Buffer.Length * 4 ? value : m_Buffer.Length * 4;
      }
    }

    public override bool CanRead
    {
      get
      {
        return true;
      }
    }

    public override bool CanWrite
    {
      get
      {
        return true;
      }
    }

    public override bool CanSeek
    {
      get
      {
        return true;
      }
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
      if (m_Buffer.Length == 0 || m_Position == m_Buffer.Length * 4)
        return 0;

      // Example: 3 ints give 12 bytes; with Position 10 and count 8, only 2 bytes are copied.
      int copy_count = (int)Math.Min(m_Buffer.Length * 4 - m_Position, count);
      // BlockCopy takes offsets in bytes, so m_Position serves directly as the source offset even
      // though the array holds ints.
      System.Buffer.BlockCopy(m_Buffer, (int)m_Position, buffer, offset, copy_count);
      m_Position += copy_count;
      
      return copy_count;
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
    }

    public override void SetLength(long value)
    {
    }

    public override void Flush()
    {
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
      switch (origin)
      {
        case SeekOrigin.Begin:
          m_Position = offset;
          break;
        case SeekOrigin.Current:
          m_Position += offset;
          break;
        case SeekOrigin.End:
          // The offset is added to the end, so a negative offset moves back from the end.
          m_Position = m_Buffer.Length * 4 + offset;
          break;
      }

      // Out-of-range results are clamped to 0 or the byte length, so seeking never throws.
      if (m_Position < 0)
        m_Position = 0;
      
      if (m_Position > m_Buffer.Length * 4)
        m_Position = m_Buffer.Length * 4;
      
      return m_Position;
    }
  }
}
