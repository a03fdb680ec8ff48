/*
 * Keeps a growable in-memory stream in a list of fixed 1024-byte blocks, so growing adds blocks
 * instead of copying one large array. A byte position p lives in block p / 1024 at index p % 1024,
 * and every read, write and peek does this split. m_Length is the logical end of the data. Blocks
 * beyond it are spare capacity, and old bytes in that capacity can become visible again when the
 * length is raised without truncation. Read and Write split their copies at block boundaries, and
 * Clone hands out a second cursor over the same blocks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Core
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class PdfBlockStream : PdfStream
  {
    /// <summary>
    /// Every block in m_Chunks has exactly this many bytes, and all position arithmetic depends on
    /// it.
    /// </summary>
    private const int BLOCK_SIZE = 1024;

    /// <summary>
    /// Ordered blocks; their count times BLOCK_SIZE is the capacity, which Write, WriteByte and
    /// SetLength keep at or above m_Length.
    /// </summary>
    private List<byte[]> m_Chunks;
    private long m_Length;
    private long m_Position;

    public PdfBlockStream()
    {
      m_Chunks = new List<byte[]>();
      // One empty block gives 1024 bytes of room before the first write needs to allocate.
      m_Chunks.Add(new byte[BLOCK_SIZE]);
      m_Position = 0;
      m_Length = 0;
    }

    public override long Length
    {
      get
      {
        return m_Length;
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
        // While the stream is empty the setter ignores the value, so Position stays where it was.
        if (m_Length > 0)
        {
          m_Position = value > m_Length ? m_Length : value;
        }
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
      if (m_Length == 0 || m_Position == m_Length)
        return 0;

      // Example: position 2500 maps to block 2, index 452.
      int block = (int)(m_Position / BLOCK_SIZE);
      int index = (int)(m_Position - block * BLOCK_SIZE);

      // Limits the copy to the bytes between the position and m_Length, so spare capacity is never
      // read.
      int remains = (int)Math.Min(m_Length - m_Position, count);

      if (remains <= BLOCK_SIZE - index)
      {
        Array.Copy(m_Chunks[block], index, buffer, offset, remains);
      }
      else
      {
        // Example: index 1000 with 100 bytes to copy takes 24 bytes here, then 76 from the start
        // of the next block.
        Array.Copy(m_Chunks[block], index, buffer, offset, BLOCK_SIZE - index);
        offset += (BLOCK_SIZE - index);
        block++;
        int remains2 = remains - (BLOCK_SIZE - index);
        while (remains2 > 0)
        {
          int copy_count = Math.Min(remains2, BLOCK_SIZE);
          Array.Copy(m_Chunks[block], 0, buffer, offset, copy_count);
          offset += copy_count;
          block++;
          remains2 -= copy_count;
        }
      }

      m_Position += remains;

      return remains;
    }

    public override int ReadByte()
    {
      // End of data returns -1 even when the current block has spare room beyond m_Length.
      if (m_Position == m_Length)
        return -1;

      int block = (int)(m_Position / BLOCK_SIZE);
      int index = (int)(m_Position - block * BLOCK_SIZE);

      m_Position++;

      return m_Chunks[block][index];
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
      if (count <= 0)
        return;

      // Checks whether the write runs past the end of the last block.
      if (m_Position + count > m_Chunks.Count * BLOCK_SIZE)
      {
        //need add more chunks
        long add_bytes = m_Position + count - m_Chunks.Count * BLOCK_SIZE;
        // The shortfall past current capacity is capped at count; example: 2 blocks (2048 bytes),
        // position 2000, count 100 gives 52 missing bytes.
        if (add_bytes > count)
          add_bytes = count;

        // Rounds up to whole blocks: 52 bytes need 1 block and 1025 bytes need 2.
        long block_count = (add_bytes + BLOCK_SIZE - 1) / BLOCK_SIZE;

        for (int i = 0; i < block_count; i++)
        {
          m_Chunks.Add(new byte[BLOCK_SIZE]);
        }
      }

      int block = (int)(m_Position / BLOCK_SIZE);
      int index = (int)(m_Position - block * BLOCK_SIZE);

      if (count <= BLOCK_SIZE - index)
      {
        Array.Copy(buffer, offset, m_Chunks[block], index, count);
      }
      else
      {
        Array.Copy(buffer, offset, m_Chunks[block], index, BLOCK_SIZE - index);
        offset += (BLOCK_SIZE - index);
        block++;
        int remains = count - (BLOCK_SIZE - index);
        while (remains > 0)
        {
          int copy_count = Math.Min(remains, BLOCK_SIZE);
          Array.Copy(buffer, offset, m_Chunks[block], 0, copy_count);
          offset += copy_count;
          block++;
          remains -= copy_count;
        }
      }

      m_Position += count;

      // Writing inside existing data overwrites it and leaves the length unchanged; writing past
      // the end extends it.
      if (m_Position > m_Length)
        m_Length = m_Position;
    }

    public override void WriteByte(byte value)
    {
      // The position can reach but not pass capacity, so here a fresh block is added and the byte
      // goes to its index 0.
      if (m_Position == m_Chunks.Count * BLOCK_SIZE)
      {
        //add new buffer
        byte[] buffer = new byte[BLOCK_SIZE];
        buffer[0] = value;
        m_Chunks.Add(buffer);
      }
      else
      {
        int block = (int)(m_Position / BLOCK_SIZE);
        int index = (int)(m_Position - block * BLOCK_SIZE);
        m_Chunks[block][index] = value;
      }

      m_Position++;

      if (m_Position > m_Length)
        m_Length = m_Position;
    }

    //Sets the length of the current stream.
    public override void SetLength(long value)
    {
      // Blocks needed, rounded up: a length of 3000 needs 3 blocks, and 0 needs none.
      long new_block_length = (value + BLOCK_SIZE - 1) / BLOCK_SIZE;
      if (new_block_length >= m_Chunks.Count)
      {
        new_block_length -= m_Chunks.Count;
        for (int i = 0; i < new_block_length; i++)
        {
          m_Chunks.Add(new byte[BLOCK_SIZE]);
        }
      }
      else
      {
        // Drops trailing blocks past the new count; after SetLength(0) the list is empty and later
        // writes add blocks again.
        for (int i = m_Chunks.Count - 1; i >= new_block_length; i--)
        {
          m_Chunks.RemoveAt(i);
        }
      }

      m_Length = value;

      if (m_Position > m_Length)
        m_Position = m_Length;
    }


    //When truncate is false then length is just  changed without data loss
    public void SetLength(long value, bool truncate)
    {
      if (truncate)
      {
        SetLength(value);
        return;
      }

      // Only grows capacity and never removes blocks, so bytes past a shorter length stay and come
      // back if the length is raised again.
      while ((long)m_Chunks.Count * BLOCK_SIZE < value)
      {
        m_Chunks.Add(new byte[BLOCK_SIZE]);
      }
      m_Length = value;

      if (m_Position > m_Length)
        m_Position = m_Length;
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
          // A negative offset moves back from the end of the data.
          m_Position = m_Length + offset;
          break;
      }

      if (m_Position < 0)
        m_Position = 0;
      if (m_Position > m_Length)
        m_Position = m_Length;

      return m_Position;
    }

    /// <summary>
    /// Uses the same block lookup as ReadByte but leaves the position unchanged.
    /// </summary>
    public override int Peek()
    {
      if (m_Position == m_Length)
        return -1;

      int block = (int)(m_Position / BLOCK_SIZE);
      int index = (int)(m_Position - block * BLOCK_SIZE);      

      return m_Chunks[block][index];
    }

    public override void WriteTo(Stream stream)
    {
      int block = 0;
      // Always writes the whole content from the start, ignoring and not moving Position.
      long remains = m_Length;

      //write all blocks to the target stream
      while (remains > 0)
      {
            // Full blocks are written and the last one only up to m_Length; example: length 2500
            // writes 1024, 1024 and 452 bytes.
            int bufLen = (int)Math.Min(remains, BLOCK_SIZE);

            stream.Write(m_Chunks[block], 0, bufLen);

            block++;
        remains -= bufLen;
      }
    }

    public override PdfStream Clone()
    {
      PdfBlockStream block_stream = new PdfBlockStream();
      // The clone shares the blocks, so writes inside them through either stream are seen by the
      // other. Each keeps its own list, so blocks that SetLength drops from one stay in the other.
      block_stream.m_Chunks = new List<byte[]>(this.m_Chunks);
      block_stream.m_Length = this.m_Length;
      block_stream.m_Position = 0;
      return block_stream;
    }

    public override byte[] ToArray()
    {
      // Copies the whole logical content regardless of Position; a length of 0 yields an empty
      // array.
      byte[] buffer = new byte[m_Length];
      int index = 0;
      int chunk = 0;

      long remains = m_Length;
      while (remains > 0)
      {
        int copy_length = (int)Math.Min(remains, BLOCK_SIZE);
        Array.Copy(m_Chunks[chunk], 0, buffer, index, copy_length);
        index += copy_length;
        remains -= copy_length;
        chunk++;
      }
      
      return buffer;
    }
    
  }
}
