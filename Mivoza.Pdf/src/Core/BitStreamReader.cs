/*
 * Reads bits most significant first from a byte stream, keeping the byte being consumed in
 * m_CurrentByte and the count of its still-unread low bits in m_BitsRead. SetStream supplies the
 * stream and must come before any read. ReadBits then takes bits from the buffered byte first and
 * pulls new bytes only when those run out.
 */
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Core
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class BitStreamReader
  {
    protected Stream m_Stream;
    /// <summary>
    /// Holds 0 to 8, the number of low bits of m_CurrentByte not yet returned; 0 means the next
    /// read must fetch a byte.
    /// </summary>
    private int m_BitsRead;
    private int m_CurrentByte;

    internal BitStreamReader ()
    {
    }

    public bool NoMoreData
    {
      // When no bits are buffered, the next byte is fetched so the answer reflects the stream itself.
      get
      {
        if (m_BitsRead == 0 && m_CurrentByte != -1 && m_Stream != null)
        {
          m_CurrentByte = m_Stream.ReadByte();
          if (m_CurrentByte != -1)
            m_BitsRead = 8;
        }
        return m_BitsRead == 0 || m_CurrentByte == -1;
      }
    }

    internal virtual void SetStream (Stream stream)
    {
      m_Stream = stream;
    }

    public virtual int ReadBits (int bitCount)
    {
      int result;
      if (bitCount <= m_BitsRead)
      {
        //avaiable in byte
        m_BitsRead -= bitCount;
        // Example: m_CurrentByte 0xB4 (10110100) with 8 bits left and ReadBits(3) leaves 5 bits,
        // and (0xB4 >> 5) & 7 gives 5 (binary 101).
        result=(m_CurrentByte >> m_BitsRead) & ((1 << bitCount) - 1);
      }
      else
      {
        //get two possible bytes        
        result = m_CurrentByte & ((1 << m_BitsRead) - 1);
        bitCount -= m_BitsRead;
        m_BitsRead = 0;
        // Whole bytes are shifted in while more than 8 bits are still needed, so a final group of
        // 1 to 8 bits is left to the step below and its byte becomes the new current byte.
        while (bitCount > 8)
        {
          result = result << 8 | (byte)m_Stream.ReadByte();
          bitCount -= 8;
        }

        if (bitCount > 0)
        {
          m_CurrentByte = m_Stream.ReadByte();
          // The unread low bits of the byte just fetched stay buffered for the next call; a
          // request ending exactly on a byte boundary leaves 0.
          m_BitsRead = 8-bitCount;
          result = result << bitCount | m_CurrentByte >> m_BitsRead;
        }
      }

      return result;
    }
  }

}
