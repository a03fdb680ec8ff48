/*
 * Reads bits most significant first like its base class but across two streams, switching to a
 * queued second stream when the first runs out of bytes. The first SetStream call sets the current
 * stream; later calls only set the one to follow. ReadBits returns -1 when the request cannot be
 * met and no follow-on stream is queued.
 */
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
  #region Custom Collection

  internal class ChainedBitStreamReader : Mivoza.Pdf.Core.BitStreamReader
  {
    private Stream m_NextStream;
    private int m_BitsRead;
    private int m_CurrentByte;

    internal ChainedBitStreamReader()
      : base()
    { 
    }

    internal override void SetStream(Stream stream)
    {
      if (m_Stream == null)
      {
        m_Stream = stream;
        m_NextStream = null;
      }
      else
      {
        // Once a current stream exists, each later call replaces the stream queued after it.
        m_NextStream = stream;
      }
    }

    public override int ReadBits(int bitCount)
    {
      int result;
      if (bitCount <= m_BitsRead)
      {
        //avaiable in byte
        m_BitsRead -= bitCount;
        result = (m_CurrentByte >> m_BitsRead) & ((1 << bitCount) - 1);
      }
      else
      {
        //get two possible bytes
        long remainingLength = (m_Stream.Length - m_Stream.Position) * 8 + m_BitsRead;
        // Example: length 10, position 8 and 3 buffered bits leave 19 bits; asking for 20 with no
        // next stream returns -1 without consuming anything.
        if (bitCount > remainingLength && m_NextStream == null)
          return -1; //EOF

        result = m_CurrentByte & ((1 << m_BitsRead) - 1);
        bitCount -= m_BitsRead;
        m_BitsRead = 0;
        while (bitCount > 8)
        {
          int temp = m_Stream.ReadByte();
          // The current stream ran out mid-read, so the queued stream becomes current and the byte
          // is read from it.
          if (temp == -1)
          {
            //switch streams
            m_Stream = m_NextStream;
            m_NextStream = null;
            temp = m_Stream.ReadByte();
          }

          result = result << 8 | (byte)temp;
          bitCount -= 8;
        }

        if (bitCount > 0)
        {
          m_CurrentByte = m_Stream.ReadByte();
          if (m_CurrentByte == -1)
          {
            //switch streams
            m_Stream = m_NextStream;
            m_NextStream = null;
            m_CurrentByte = m_Stream.ReadByte();
          }

          m_BitsRead = 8 - bitCount;
          result = result << bitCount | m_CurrentByte >> m_BitsRead;
        }
      }

      return result;
    }
  }

  #endregion
}
