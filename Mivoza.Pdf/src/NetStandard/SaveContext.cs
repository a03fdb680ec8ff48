/*
 * Holds state passed along while a document is saved. SaveContext is built with its save id,
 * output stream and incremental flag fixed, and gathers cross-reference offsets and a size as
 * saving proceeds. XrefEntry stores one entry's stream offset and letter, plus an object reference
 * that can be set after construction.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;

namespace Mivoza.Pdf.NetStandard
{
  #region Custom Collection

  /// <summary>
  /// Holds what one save pass of a document needs: the save id, the output stream and the
  /// incremental flag, fixed when it is built, plus the security handler and cross-reference offsets.
  /// </summary>
  internal class SaveContext
  {
    private int m_SaveId;
    private Stream m_OutputStream;
    private PdfSecurityHandler m_SecurityHandler;
    /// <summary>
    /// Null until it is assigned or ResizeXrefOffsets is first called.
    /// </summary>
    private long[] m_XrefOffsets;
    private long m_Size;
    private bool m_IsIncremental;

    internal SaveContext(int saveId, Stream outputStream, PdfSecurityHandler securityHandler, bool isIncremental)
    {
      m_SaveId = saveId;
      m_OutputStream = outputStream;
      m_IsIncremental = isIncremental;
      m_SecurityHandler = securityHandler;
    }

    internal int SaveId
    {
      get
      {
        return m_SaveId;
      }
    }

    internal Stream OutputStream
    {
      get
      {
        return m_OutputStream;
      }
    }

    internal PdfSecurityHandler SecurityHandler
    {
      get
      {
        return m_SecurityHandler;
      }
      set
      {
        m_SecurityHandler = value;
      }
    }

    internal long[] XrefOffsets
    {
      get
      {
        return m_XrefOffsets;
      }
      set
      {
        m_XrefOffsets = value;
      }
    }

    internal long Size
    {
      get
      {
        return m_Size;
      }
      set
      {
        m_Size = value;
      }
    }

    internal bool IsIncremental
    {
      get
      {
        return m_IsIncremental;
      }
    }

    internal void ResizeXrefOffsets(long newSize)
    {
      // Makes newSize + 1 slots so index newSize is valid; example: 10 gives indices 0 to 10.
      // Existing values are kept, and a null array is created.
      Array.Resize<long>(ref m_XrefOffsets, (int)(newSize + 1));
    }
  }

  internal class XrefEntry
  {
    private long m_StreamOffset;
    private int m_AbsoluteValue;
    private char m_Letter;
    private PdfCosObject m_StreamReference;

    internal XrefEntry(long streamOffset, int absoluteValue, char letter)
    {
      m_StreamOffset = streamOffset;
      m_AbsoluteValue = absoluteValue;
      m_Letter = letter;
    }

    /// <summary>
    /// Copies the fields; the object reference is shared, not cloned.
    /// </summary>
    internal XrefEntry(XrefEntry x)
    {
      m_StreamOffset = x.m_StreamOffset;
      m_AbsoluteValue = x.m_AbsoluteValue;
      m_Letter = x.m_Letter;
      m_StreamReference = x.StreamReference;
    }

    internal long StreamOffset
    {
      get
      {
        return m_StreamOffset;
      }
    }

    internal char Letter
    {
      get
      {
        return m_Letter;
      }
    }

    internal PdfCosObject StreamReference
    {
      get
      {
        return m_StreamReference;
      }
      set
      {
        m_StreamReference = value;
      }
    }
  }

  #endregion
}
