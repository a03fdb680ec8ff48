/*
 * Decodes PDF stream data by running each name in a /Filter array in order: ASCIIHex, ASCII85,
 * RunLength, Flate with optional predictors, CCITT fax, JBIG2, DCT, JPX and LZW.
 * StreamFilters.Decode passes data between two PdfBlockStream buffers, so each stage's output
 * becomes the next stage's input. It hands DCT data to DctDecoder, which reads the image
 * dictionary and passes the CMYK flag and height on to JpegHeaderReader. FlateEncoder and Deflate
 * compress, and DeinterlaceAdam7 turns interlaced PNG-style scanlines back into a plain pixel
 * grid.
 */
namespace Mivoza.Pdf.NetStandard
{
  /// <summary>
  /// Reads the image dictionary once at construction and keeps two facts: whether the color space
  /// has four CMYK components, and the image height. Decode then hands both to a JpegHeaderReader.
  /// </summary>
  internal class DctDecoder
  {
    private Mivoza.Pdf.Core.Cos.PdfCosDictionary parameters;
    private bool isCmyk;
    /// <summary>
    /// Stays 0 when the dictionary is null, and becomes -1 when the dictionary has no /Height
    /// entry.
    /// </summary>
    private int imageHeight;
    private bool lenient;
    internal DctDecoder(
        Mivoza.Pdf.Core.Cos.PdfCosDictionary parameters)
    {
      this.parameters = parameters;
      if (null != this.parameters)
      {
        this.parameters.GetKeyValueAsString("/ColorSpace", "");
        isCmyk = IsCmykColorSpace(this.parameters);
        imageHeight = this.parameters.GetKeyValueAsInt(Mivoza.Pdf.Core.PdfNames.Height, -1);
      }
    }

    /// <summary>
    /// Write-only flag, set by StreamFilters.Decode before Decode is called.
    /// </summary>
    internal bool Lenient
    {
      set
      {
        lenient = value;
      }
    }

    /// <summary>
    /// True for a /ColorSpace name of /DeviceCMYK or /CMYK. Also true for an array whose first item
    /// is /ICCBased and whose second item is a stream with /N equal to 4. Any other form, including
    /// an indexed or missing color space, yields false.
    /// </summary>
    private bool IsCmykColorSpace(Mivoza.Pdf.Core.Cos.PdfCosDictionary parameters)
    {
      bool done = false;
      Mivoza.Pdf.Core.Cos.PdfCosName cosName = parameters[Mivoza.Pdf.Core.PdfNames.ColorSpace] as Mivoza.Pdf.Core.Cos.PdfCosName;
      if (null != cosName)
      {
        done = cosName.Value == "/DeviceCMYK" || cosName.Value == "/CMYK";
      }
      else
      {
        Mivoza.Pdf.Core.Cos.PdfCosArray colorSpaceArray = parameters[Mivoza.Pdf.Core.PdfNames.ColorSpace] as Mivoza.Pdf.Core.Cos.PdfCosArray;
        if (null != colorSpaceArray)
        {
          if (colorSpaceArray.Length > 0)
          {
            cosName = colorSpaceArray[0] as Mivoza.Pdf.Core.Cos.PdfCosName;
            if (null != cosName && cosName.Value == "/ICCBased")
            {
              Mivoza.Pdf.Core.Cos.PdfCosStream stream = colorSpaceArray[1] as Mivoza.Pdf.Core.Cos.PdfCosStream;
              if (null != stream)
              {
                // A missing /N reads as 0, so the profile counts as CMYK only when /N is exactly
                // 4.
                done = stream.GetKeyValueAsInt(Mivoza.Pdf.Core.PdfNames.N, 0) == 4;
              }
            }
          }
        }
      }
      return done;
    }

    /// <summary>
    /// Wraps the whole input in a JpegHeaderReader and forwards firstOption to its Decode, which
    /// writes into output.
    /// </summary>
    internal void Decode(
        System.IO.Stream input,
        Mivoza.Pdf.Core.PdfStream output,
        bool firstOption,
        bool secondOption)
    {
      JpegHeaderReader headerReader = new JpegHeaderReader(input);
      // Must come before headerReader.Decode so that the reader sees the color space flag and the
      // height.
      headerReader.SetDecodeParameters(this.isCmyk, this.imageHeight);
      headerReader.Decode(output, firstOption);
    }
  }

  /// <summary>
  /// Mutable holder of five int fields with no methods.
  /// </summary>
  internal class Memory
  {
    internal int rootCancel;
    internal int userDataSet;
    internal int outputCount;
    internal int variableSet;
    internal int lockInstance;
  }

  /// <summary>
  /// Holder of three four-element arrays plus five ints; the arrays are allocated with the object,
  /// so they are not null after construction.
  /// </summary>
  internal class BookmarkStream
  {
    internal bool[] rootCancel = new bool[4];
    internal int[] outputCount = new int[4];
    internal int[] variableSet = new int[4];
    internal int userDataSet;
    internal int lockInstance;
    internal int fontSet;
    internal int currentSyncObject;
    internal int generatorPosition;
  }

  /// <summary>
  /// Holder of three 17-element arrays and one 256-element array, all allocated when the object is
  /// created.
  /// </summary>
  internal class QueueStream
  {
    internal int[] rootCancel = new int[17];
    internal short[] userDataSet = new short[16 + 1];
    internal short[] outputCount = new short[16 + 1];
    internal int[] variableSet = new int[1 << 8];
  }
}

namespace Mivoza.Pdf.Core.Filters
{
  using Mivoza.Pdf.Imaging;

  /// <summary>
  /// Image decode error that carries only a message.
  /// </summary>
  public class JpegDecodeException : PdfImageDecodeException
  {
    public JpegDecodeException(string message)
        : base(message)
    {
    }
  }
}
namespace Mivoza.Pdf.NetStandard
{
  using Mivoza.Pdf.Core;
  using Mivoza.Pdf.Core.Cos;

  /// <summary>
  /// Compresses any number of sources into one deflate stream. Call Write for each source, then
  /// Finish once; after that the output is rewound to position 0 for reading.
  /// </summary>
  internal class FlateEncoder
  {
    private System.IO.Stream output;
    private FlateCodec writer;
    /// <summary>
    /// Reused 16 KB chunk; each Write copies its input through it until Read returns 0.
    /// </summary>
    private byte[] buffer = new byte[16384];

    internal FlateEncoder(System.IO.Stream output)
    {
      this.output = output;
      writer = new FlateCodec(output, FlateCodecMode.Compress, FlateCompressionLevel.Default);
    }

    internal void Write(System.IO.Stream input)
    {
      int size = input.Read(buffer, 0, buffer.Length);
      while (size > 0)
      {
        int count = writer.Write(buffer, 0, size);
        size = input.Read(buffer, 0, buffer.Length);
      }
    }

    /// <summary>
    /// Finish runs before Close so the last compressed bytes reach output. Rewinding output
    /// afterwards lets callers read it from the start.
    /// </summary>
    internal void Finish()
    {
      writer.Finish();
      writer.Close();
      output.Position = 0L;
    }
  }

  internal class StreamFilters
  {
    /// <summary>
    /// Applies filters[i] with decodeParms[i] for each index in turn. The result goes into output,
    /// and ref parameters report JPX component data. width is the current source and height the
    /// current destination; after each recognised stage they swap roles.
    /// </summary>
    internal static void Decode(System.IO.Stream input, PdfCosArray filters,
        PdfCosArray decodeParms, bool decodeImages, bool lenient, ref PdfBlockStream output, ref int jpxComponents, ref int jpxBitsPerComponent)
    {
      System.IO.Stream result = input;
      if (null != filters)
      {
        if (filters.Length > 0)
        {
          // On the first filter the source is the caller's stream itself, or null when the input
          // is not a PdfBlockStream.
          PdfBlockStream width = input as PdfBlockStream;
          PdfBlockStream height = new PdfBlockStream();

          bool isReady = true;
          bool expectChanges = false;
          for (int i = 0; i < filters.Length; i++)
          {
            // Before the first swap, a fresh buffer replaces the caller's input. Later stages then
            // write into private buffers and never truncate the original stream.
            if (i > 0 && isReady && width == input)
            {
              width = new PdfBlockStream();
            }
            // The previous stage's output becomes the new source, and the old source is emptied to
            // receive the next stage.
            if (i > 0 && isReady)
            {
              PdfBlockStream temp = width;
              width = height;
              height = temp;

              height.SetLength(0L, false);
            }
            isReady = true;
            string filterName = filters[i].ToString();

            if (filterName == "/ASCIIHexDecode" || filterName == "/AHx")
            {
              StreamFilters.DecodeAsciiHex(width, height);
              expectChanges = true;
            }
            else if (filterName == "/ASCII85Decode" || filterName == "/A85")
            {
              StreamFilters.DecodeAscii85(width, height);
              expectChanges = true;
            }
            else if (filterName == "/RunLengthDecode" || filterName == "/RL")
            {
              StreamFilters.DecodeRunLength(width, height);
              expectChanges = true;
            }
            else if (filterName == "/FlateDecode" || filterName == "/Fl")
            {
              // Lenient mode stops at the end of the compressed data instead of running RunCodec,
              // which swallows errors.
              if (lenient)
              {
                StreamFilters.DecodeFlateLenient(width, height);
              }
              else
              {
                StreamFilters.Inflate(width, height);
              }
              // A dictionary at the same index in /DecodeParms causes a second swap. The predictor
              // then reads the inflated bytes and writes into a cleared buffer.
              PdfCosDictionary parameters = decodeParms[i] as PdfCosDictionary;
              if (null != parameters)
              {
                if (width == input)
                {
                  width = new PdfBlockStream();
                }
                PdfBlockStream blockStreamTemp = width;
                width = height;
                height = blockStreamTemp;
                height.SetLength(0L, false);

                StreamFilters.ApplyPredictor(width, parameters, height);
              }
              expectChanges = true;
            }
            else if (filterName == "/CCITTFaxDecode" || filterName == "/CCF")
            {
              CcittFaxDecoder filter = new CcittFaxDecoder(decodeParms[i] as PdfCosDictionary);
              filter.Decode(width, height);
              expectChanges = true;
            }
            else if (filterName == "/JBIG2Decode" || filterName == "/JBIG2")
            {
              // Any failure empties the destination, so this stage yields no bytes rather than
              // partial output.
              try
              {
                Jbig2Decoder filter = new Jbig2Decoder(decodeParms[i] as PdfCosDictionary);
                filter.Decode(width, height);
              }
              catch
              {
                height.SetLength(0L, false);
              }

              expectChanges = true;
            }
            else if (filterName == "/DCTDecode" || filterName == "/DCT")
            {
              if (decodeImages)
              {
                DctDecoder decoder = new DctDecoder(decodeParms[i] as PdfCosDictionary);
                decoder.Lenient = lenient;
                decoder.Decode(width, height, false, true);
              }
              else
              {
                // Without image decoding, the compressed JPEG bytes pass through unchanged because
                // destination and source become the same stream.
                height = width;
              }
              expectChanges = true;
            }
            else if (filterName == "/JPXDecode" || filterName == "/JPX")
            {
              if (decodeImages)
              {
                try
                {
                  Jpeg2000Decoder filter = new Jpeg2000Decoder();
                  // The component count and bits per component come back through the ref
                  // parameters.
                  filter.Decode(width, height, ref jpxComponents, ref jpxBitsPerComponent);
                }
                catch (System.Exception)
                {
                  height.SetLength(0L, false);
                }
              }
              else
              {
                height = width;
              }
              expectChanges = true;
            }
            else if (filterName == "/LZWDecode" || filterName == "/LZW")
            {
              LzwDecoder filter = new LzwDecoder(decodeParms[i] as PdfCosDictionary);

              // StartDecoding must run before Decode. A failure inside Decode is swallowed, so
              // whatever was written before it remains as the stage output.
              filter.StartDecoding();
              try
              {
                filter.Decode(width, height);
              }
              catch
              {
              }
              expectChanges = true;
            }
            else
            {
              // An unrecognised filter is skipped. With isReady false, the next iteration does not
              // swap, so the next filter reads the same source and writes into the still-empty
              // destination.
              isReady = false;
            }
          }
          // When the caller's stream is still the source and no filter ran, it is returned as is;
          // otherwise the last destination holds the result. Example: [/Foo] alone over a block
          // stream returns the input, while [/FlateDecode] returns the inflated buffer.
          if ((width == input) && !expectChanges)
          {
            result = width;
          }
          else
          {
            result = height;
          }
        }
        else
        {
          // With an empty filter array, the input is returned only when it is a PdfBlockStream;
          // otherwise output ends up null.
          result = input as PdfBlockStream;
        }
      }
      else
      {
        result = input as PdfBlockStream;
      }

      if (result != null && filters != null)
      {
        if (filters.Length > 0)
        {
          // Rewinds the result only when filters were listed, so an unfiltered input keeps its
          // current position.
          result.Position = 0L;
        }
      }
      output = result as PdfBlockStream;
    }

    internal static void DecodeRunLength(System.IO.Stream input, PdfBlockStream output)
    {
      byte[] buf = new byte[128];
      int value = 0;
      int count = 0;

      while (true)
      {
        value = input.ReadByte();

        // 128 marks the end of the data; running out of input also ends decoding.
        if (value == 128 || value == -1)
          break;
        if (value < 128)
        {
          // A length byte n from 0 to 127 copies the next n + 1 bytes literally; for example, 2
          // copies three bytes. A short read writes whatever arrived and stops.
          count = input.Read(buf, 0, value + 1);
          output.Write(buf, 0, count);
          if (count != value + 1)
            break;
        }
        else
        {
          count = input.ReadByte();

          if (count == -1)
            break;

          // A length byte n from 129 to 255 repeats the following byte 257 - n times; for example,
          // 254 gives three copies and 129 gives 128.
          for (int i = 0; i < 257 - value; ++i)
            output.WriteByte((byte)count);
        }
      }

      output.Position = 0L;
    }

    /// <summary>
    /// Pairs hex digits into bytes, high nibble first, skipping whitespace. '&gt;' ends the data
    /// and any other character stops decoding. Example: "4f 6B&gt;" gives 0x4F then 0x6B, and an
    /// odd final digit as in "A&gt;" is padded with zero to give 0xA0.
    /// </summary>
    internal static void DecodeAsciiHex(System.IO.Stream input, PdfBlockStream output)
    {
      int packed = 0;
      int val = 0;
      // Here expectChanges means a high nibble is held in packed, waiting for its partner.
      bool expectChanges = false;

      while (true)
      {
        int readed = input.ReadByte();

        if (readed < 0)
          break;

        if (Tokenizer.IsHexDigit(readed))
        {
          if (!expectChanges)
          {
            packed = Tokenizer.HexDigitValue(readed);
            expectChanges = true;
          }
          else
          {
            val = Tokenizer.HexDigitValue(readed);
            val = (packed << 4) | val;
            output.WriteByte((byte)val);
            expectChanges = false;
          }
        }
        else
        {
          if (readed == 62)
          { //'>'
            if (expectChanges)
            {
              val = packed << 4;
              output.WriteByte((byte)val);
            }
            break;
          }
          else if (!SyntaxHelper.IsWhiteSpace(readed))
            break;
        }
      }

      output.Position = 0L;
    }

    internal static void DecodeAscii85(System.IO.Stream input, PdfBlockStream output)
    {
      int count = 0;
      int packed = 0;

      while (true)
      {
        int readed = input.ReadByte();

        if (readed < 0)
          break;

        // Characters '!' through 'u' are base-85 digits 0 to 84. Five digits build a big-endian
        // 32-bit value, (((d0*85+d1)*85+d2)*85+d3)*85+d4, which is written as four bytes. Example:
        // five '!' characters give four zero bytes.
        if (readed >= 33 && readed <= 117)
        {
          if (count == 4)
          {
            packed = packed * 85 + (readed - 33);
            output.WriteByte((byte)((packed >> 24) & 0xff));
            output.WriteByte((byte)((packed >> 16) & 0xff));
            output.WriteByte((byte)((packed >> 8) & 0xff));
            output.WriteByte((byte)((packed) & 0xff));
            packed = 0;
            count = 0;
          }
          else
          {
            packed = packed * 85 + (readed - 33);
            count += 1;
          }
        }
        else
        {
          // 'z' stands for four zero bytes, but only between groups. Inside a group it is not
          // whitespace, so it ends decoding.
          if (readed == 'z' && count == 0)
          {
            output.WriteByte(0);
            output.WriteByte(0);
            output.WriteByte(0);
            output.WriteByte(0);
          }
          else if (readed == '~')
          {
            // The character after '~' is consumed without being checked; the digits still held are
            // then flushed as a partial group.
            readed = input.ReadByte();
            switch (count)
            {
              case 0:
                break;
              case 1:
                break;
              // A partial group of k digits yields k - 1 bytes. The held value is scaled up to
              // full five-digit weight, its low bytes are filled with 0xff, and then the top bytes
              // are taken. A single held digit yields nothing.
              case 2:
                packed = packed * 85 * 85 * 85 + 0xffffff;
                output.WriteByte((byte)((packed >> 24) & 0xff));
                break;
              case 3:
                packed = packed * 85 * 85 + 0xffff;
                output.WriteByte((byte)((packed >> 24) & 0xff));
                output.WriteByte((byte)((packed >> 16) & 0xff));
                break;
              case 4:
                packed = packed * 85 + 0xff;
                output.WriteByte((byte)((packed >> 24) & 0xff));
                output.WriteByte((byte)((packed >> 16) & 0xff));
                output.WriteByte((byte)((packed >> 8) & 0xff));
                break;
              default:
                break;
            }
            break;
          }
          else if (!SyntaxHelper.IsWhiteSpace(readed))
            break;
        }
      }

      output.Position = 0L;
    }

    /// <summary>
    /// Pumps input through a FlateCodec in the given mode in 4 KB chunks. Returns the number of
    /// bytes added to output after its starting position and leaves output at position 0.
    /// Exceptions are swallowed, so a corrupt stream yields whatever was written before the
    /// failure.
    /// </summary>
    private static long RunCodec(System.IO.Stream input, System.IO.Stream output, FlateCodecMode mode)
    {
      long beginPosition = output.Position;

      int bufferSize = 4096;
      byte[] buffer = new byte[bufferSize];
      FlateCodec bitWriter = new FlateCodec(output, mode, FlateCompressionLevel.Default);

      try
      {
        int size = input.Read(buffer, 0, bufferSize);

        while (size > 0)
        {
          int count = bitWriter.Write(buffer, 0, size);
          size = input.Read(buffer, 0, bufferSize);
        }

        // Finish must come before Close so buffered codec output is flushed into output.
        bitWriter.Finish();

        bitWriter.Close();
      }
      catch
      {
      }

      long outputCharactersCount = output.Position;

      output.Position = 0L;

      return outputCharactersCount - beginPosition;
    }

    /// <summary>
    /// Feeds input until the codec's Write returns a positive count. The input is then stepped back
    /// by that many bytes and decoding stops, so input must be seekable. Errors here are not
    /// caught, unlike in RunCodec.
    /// </summary>
    private static void DecodeFlateLenient(System.IO.Stream input, PdfBlockStream output)
    {
      int bufferSize = 4096;
      int read = 0;
      byte[] buffer = new byte[bufferSize];

      FlateCodec bitWriter = new FlateCodec(output, FlateCodecMode.Decompress, FlateCompressionLevel.Default);

      int size = input.Read(buffer, 0, bufferSize);

      while (size > 0)
      {
        read = bitWriter.Write(buffer, 0, size);
        if (read > 0)
        {
          input.Position = input.Position - read;
          break;
        }
        size = input.Read(buffer, 0, bufferSize);
      }

      bitWriter.Finish();
      bitWriter.Close();

      output.Position = 0L;
    }

    /// <summary>
    /// Returns a new buffer holding the inflated bytes, rewound to the start.
    /// </summary>
    internal static PdfBlockStream Inflate(System.IO.Stream input)
    {
      PdfBlockStream output = new PdfBlockStream();
      long outputCharactersCount = RunCodec(input, output, FlateCodecMode.Decompress);
      return output;
    }

    /// <summary>
    /// Appends inflated bytes to output from its current position, then rewinds it.
    /// </summary>
    internal static void Inflate(System.IO.Stream input, PdfBlockStream output)
    {
      long outputCharactersCount = RunCodec(input, output, FlateCodecMode.Decompress);
    }

    /// <summary>
    /// Rewinds input first so the whole stream is compressed, wherever its position was left.
    /// </summary>
    internal static PdfBlockStream Deflate(System.IO.Stream input)
    {
      input.Position = 0L;

      PdfBlockStream output = new PdfBlockStream();

      long outputCharactersCount = RunCodec(input, output, FlateCodecMode.Compress);

      return output;
    }

    internal static void ApplyPredictor(System.IO.Stream input, PdfCosDictionary decodeParms, PdfBlockStream output)
    {
      int predictor = decodeParms.GetKeyValueAsInt("/Predictor", 0);
      int bitsPerComponent = decodeParms.GetKeyValueAsInt("/BitsPerComponent", 8);
      int colors = decodeParms.GetKeyValueAsInt("/Colors", 1);
      int columns = decodeParms.GetKeyValueAsInt("/Columns", 1);
      int bytesPerRowInput = 0;
      int bytesPerRowOutput = 0;
      // Row sizes are derived only when bits, colors and columns are all at least 1.
      // bytesPerRowOutput is the byte size of one pixel. Example: 8 bits, 3 colors and 100 columns
      // give a 300-byte row and a 3-byte pixel; 1 bit, 1 color and 10 columns give a 2-byte row
      // and a 1-byte pixel.
      bool validRow = bitsPerComponent >= 1 && colors >= 1 && columns >= 1;
      if (validRow)
      {
        long bitsPerPixel = (long)bitsPerComponent * colors;
        // Rejects parameters whose bits per row, once rounded up to bytes, would not fit an int.
        // validRow stays false, so predictors 2 and 10 to 15 write nothing.
        if (bitsPerPixel > (int.MaxValue * 8L - 7L) / columns)
        {
          validRow = false;
        }
        else
        {
          bytesPerRowInput = (int)((bitsPerPixel * columns + 7L) / 8L);
          bytesPerRowOutput = (int)((bitsPerPixel + 7L) / 8L);
        }
      }

      switch (predictor)
      {
        // Predictor 0, the default when the key is absent, copies through WriteTo and needs input
        // to be a PdfBlockStream.
        case 0:
          (input as PdfBlockStream).WriteTo(output);
          break;
        case 1: //None
          byte[] buffer = new byte[65536];
          while (true)
          {
            int readed = input.Read(buffer, 0, buffer.Length);
            if (readed <= 0)
              break;
            output.Write(buffer, 0, readed);
          }
          break;
        case 2:
          if (validRow)
          {
            ApplyTiffPredictor(input, bytesPerRowInput, columns, colors, bitsPerComponent, output);
          }
          break;
        // Values 10 to 15 select PNG decoding, where each row carries its own filter tag. Other
        // values, and invalid rows, produce empty output.
        default:
          if (validRow && predictor >= 10 && predictor <= 15)
          {
            ApplyPngPredictor(input, bytesPerRowInput, bytesPerRowOutput, output);
          }
          break;
      }

      output.Position = 0L;
    }

    private static void ApplyTiffPredictor(System.IO.Stream input, int bytesPerRow, int columns, int colors, int bitsPerComponent, PdfBlockStream output)
    {
      byte[] inputRow = new byte[bytesPerRow];
      byte[] outputRow = new byte[bytesPerRow];
      int[] lastPixel = new int[colors];
      for (int i = 0; i < colors; ++i)
        lastPixel[i] = 0;

      while (true)
      {
        // Only complete rows are decoded; a trailing partial row is dropped.
        if (input.Read(inputRow, 0, inputRow.Length) < inputRow.Length)
          break;

        // outputRow is cleared because samples narrower than a byte are ORed into place. Samples
        // are read and written big-endian within each byte.
        System.Array.Clear(outputRow, 0, outputRow.Length);

        for (int rowX = 0; rowX < columns; ++rowX)
        {
          for (int col = 0; col < colors; ++col)
          {
            int val = 0;
            int pos = rowX * colors + col;
            switch (bitsPerComponent)
            {
              case 1:
                val = (inputRow[pos >> 3] >> (7 - (pos & 0x7))) & 0x01;
                break;
              case 2:
                val = (inputRow[pos >> 2] >> ((3 - (pos & 0x3)) << 1)) & 0x03;
                break;
              case 4:
                val = (inputRow[pos >> 1] >> ((1 - (pos & 1)) << 2)) & 0x0f;
                break;
              case 8:
                val = inputRow[pos];
                break;
              case 3:
                break;
            }

            // Each sample adds the previous decoded sample of the same component, modulo 2^bits.
            // Example at 8 bits: inputs 200 then 100 decode to 200 then (100 + 200) % 256 = 44.
            int wrap = (val + lastPixel[col]) % (1 << bitsPerComponent);

            switch (bitsPerComponent)
            {
              case 1:
                outputRow[pos >> 3] |= (byte)(wrap << (7 - (pos & 0x7)));
                break;
              case 2:
                outputRow[pos >> 2] |= (byte)(wrap << ((3 - (pos & 0x3)) << 1));
                break;
              case 4:
                outputRow[pos >> 1] |= (byte)(wrap << ((1 - (pos & 1)) << 2));
                break;
              case 8:
                outputRow[pos] = (byte)wrap;
                break;
              case 3:
                break;
            }

            lastPixel[col] = wrap;

          }
        }

        output.Write(outputRow, 0, outputRow.Length);

        // Prediction restarts from 0 at the start of every row.
        System.Array.Clear(lastPixel, 0, lastPixel.Length);
      }
    }

    private static void ApplyPngPredictor(System.IO.Stream input,
        int bytesPerRow, int bytesPerPixel, PdfBlockStream output)
    {
      byte[] inputRow = new byte[bytesPerRow];
      byte[] outputRow = new byte[bytesPerRow];
      // The previous row starts as zeros, so Up on the first row copies the input.
      byte[] previousOutputRow = new byte[bytesPerRow];

      // Rewinds input, so the stream must be seekable and its whole content is read as predicted
      // rows.
      input.Position = 0L;

      int filterType = 0;

      bool next = true;
      while (next)
      {
        // Each row is a filter tag byte followed by bytesPerRow data bytes. A tag outside 0 to 4,
        // including -1 at end of input, stops decoding without writing.
        filterType = input.ReadByte();

        int readed = input.Read(inputRow, 0, bytesPerRow);
        switch (filterType)
        {
          case 0: //None
            System.Buffer.BlockCopy(inputRow, 0, outputRow, 0, bytesPerRow);
            System.Buffer.BlockCopy(outputRow, 0, previousOutputRow, 0, bytesPerRow);
            break;
          case 1: //Sub
            // Sub adds the decoded byte bytesPerPixel positions to the left; with 3 bytes per
            // pixel, byte 5 adds decoded byte 2. The first pixel has no left neighbour.
            for (int i = 0; i < bytesPerPixel; ++i)
            {
              outputRow[i] = inputRow[i];
            }
            for (int i = bytesPerPixel; i < bytesPerRow; ++i)
            {
              outputRow[i] = (byte)(inputRow[i] + outputRow[i - bytesPerPixel]);
            }
            System.Array.Copy(outputRow, previousOutputRow, bytesPerRow);
            break;
          case 2: //Up
            for (int i = 0; i < bytesPerRow; ++i)
            {
              outputRow[i] = (byte)(inputRow[i] + previousOutputRow[i]);
            }
            System.Array.Copy(outputRow, previousOutputRow, bytesPerRow);
            break;
          case 3: //Average
            for (int i = 0; i < bytesPerPixel; ++i)
            {
              // Average adds floor((left + up) / 2), with left taken as 0 for the first pixel.
              // Example: left 10 and up 21 add 15.
              outputRow[i] = (byte)(inputRow[i] + (previousOutputRow[i] / 2));
            }
            for (int i = bytesPerPixel; i < bytesPerRow; ++i)
            {
              outputRow[i] = (byte)(inputRow[i] + ((outputRow[i - bytesPerPixel] + previousOutputRow[i]) / 2));
            }
            System.Array.Copy(outputRow, previousOutputRow, bytesPerRow);
            break;
          case 4: //Paeth
            for (int i = 0; i < bytesPerPixel; ++i)
            {
              // With left and upper-left as 0 for the first pixel, Paeth reduces to adding up.
              outputRow[i] = (byte)(inputRow[i] + PredictPaeth(0, previousOutputRow[i], 0));
            }
            for (int i = bytesPerPixel; i < bytesPerRow; ++i)
            {
              outputRow[i] = (byte)(inputRow[i] + PredictPaeth(outputRow[i - bytesPerPixel], previousOutputRow[i], previousOutputRow[i - bytesPerPixel]));
            }
            System.Array.Copy(outputRow, previousOutputRow, bytesPerRow);
            break;
          default:
            next = false;
            continue;
        }
        output.Write(outputRow, 0, bytesPerRow);

        // A short read still writes this row, then ends the loop.
        if (readed < bytesPerRow)
        {
          next = false;
        }
      }
    }

    /// <summary>
    /// Unfilters the seven Adam7 passes of an interlaced image, then places each pixel at its grid
    /// position in output.
    /// </summary>
    internal static PdfBlockStream DeinterlaceAdam7(System.IO.Stream input, int width,
        int height, int bytesPerPixel, PdfBlockStream output)
    {
      int[] rowCounts = new int[7];
      int[] colCounts = new int[7];

      // rowCounts[p] is the number of pixels per scanline in pass p, from width; colCounts[p] is
      // the number of scanlines, from height. Example for 10 x 10: pass 0 has 2 lines of 2 pixels,
      // pass 1 has 2 lines of 1 pixel, pass 6 has 5 lines of 10 pixels.
      rowCounts[0] = (width - 1) / 8 + 1;
      colCounts[0] = (height - 1) / 8 + 1;
      rowCounts[1] = (width - 5) / 8 + 1;
      colCounts[1] = (height - 1) / 8 + 1;
      rowCounts[2] = (width - 1) / 4 + 1;
      colCounts[2] = (height - 5) / 8 + 1;
      rowCounts[3] = (width - 3) / 4 + 1;
      colCounts[3] = (height - 1) / 4 + 1;
      rowCounts[4] = (width - 1) / 2 + 1;
      colCounts[4] = (height - 3) / 4 + 1;
      rowCounts[5] = (width - 2) / 2 + 1;
      colCounts[5] = (height - 1) / 2 + 1;
      rowCounts[6] = width;
      colCounts[6] = (height - 2) / 2 + 1;

      // Phase one unfilters every pass in order into this buffer; phase two scatters its pixels to
      // their final places.
      PdfBlockStream newImageData = new PdfBlockStream();


      for (int pass = 0; pass < 7; ++pass)
      {
        int rowSize = rowCounts[pass] * bytesPerPixel;

        // New arrays for each pass mean each pass's first scanline sees an all-zero previous row.
        byte[] inputRow = new byte[rowSize];
        byte[] outputRow = new byte[rowSize];
        byte[] previousOutputRow = new byte[rowSize];

        int i = 0, j = 0, filter = 0;
        while (i < colCounts[pass])
        {
          filter = input.ReadByte();
          int readed = input.Read(inputRow, 0, rowSize);
          ++i;

          switch (filter)
          {
            case 0:
              System.Buffer.BlockCopy(inputRow, 0, outputRow, 0, rowSize);
              System.Buffer.BlockCopy(outputRow, 0, previousOutputRow, 0, rowSize);
              break;
            case 1:
              for (j = 0; j < bytesPerPixel; ++j)
              {
                outputRow[j] = inputRow[j];
              }
              for (j = bytesPerPixel; j < rowSize; j++)
              {
                outputRow[j] = (byte)(inputRow[j] + outputRow[j - bytesPerPixel]);
              }
              System.Array.Copy(outputRow, previousOutputRow, rowSize);
              break;
            case 2:
              for (j = 0; j < rowSize; ++j)
              {
                outputRow[j] = (byte)(inputRow[j] + previousOutputRow[j]);
              }
              System.Array.Copy(outputRow, previousOutputRow, rowSize);
              break;
            case 3:
              for (j = 0; j < bytesPerPixel; ++j)
              {
                outputRow[j] = (byte)(inputRow[j] + previousOutputRow[j] / 2);
              }
              for (j = bytesPerPixel; j < rowSize; j++)
              {
                outputRow[j] = (byte)(inputRow[j] + ((outputRow[j - bytesPerPixel] + previousOutputRow[j]) / 2));
              }
              System.Array.Copy(outputRow, previousOutputRow, rowSize);
              break;
            case 4:
              for (j = 0; j < bytesPerPixel; ++j)
              {
                outputRow[j] = (byte)(inputRow[j] + PredictPaeth(0, previousOutputRow[j], 0));
              }
              for (j = bytesPerPixel; j < rowSize; j++)
              {
                outputRow[j] = (byte)(inputRow[j] + PredictPaeth(outputRow[j - bytesPerPixel], previousOutputRow[j], previousOutputRow[j - bytesPerPixel]));
              }
              System.Array.Copy(outputRow, previousOutputRow, rowSize);
              break;
          }
          newImageData.Write(outputRow, 0, rowSize);
        }
      }

      newImageData.Position = 0L;
      // Output is sized to the full image. Each pixel is written by seeking to (row * width +
      // column) * bytesPerPixel, overwriting in place.
      output.SetLength(width * height * bytesPerPixel);
      byte[] pixel = new byte[bytesPerPixel];
      int pixelColumn = 0, pixelRow = 0;

      for (int pass = 0; pass < 7; ++pass)
      {
        for (int i = 0; i < colCounts[pass]; ++i)
        {
          for (int j = 0; j < rowCounts[pass]; ++j)
          {
            newImageData.Read(pixel, 0, pixel.Length);
            // Pass 0 takes every 8th column and row from 0, and pass 1 shifts the columns by 4.
            // The later passes halve the spacing until pass 6 covers every column on odd rows.
            // Example: pass 3 with i = 1 and j = 2 lands at column 10, row 4.
            switch (pass)
            {
              case 0:
                pixelColumn = 8 * j;
                pixelRow = 8 * i;
                break;
              case 1:
                pixelColumn = 8 * j + 4;
                pixelRow = 8 * i;
                break;
              case 2:
                pixelColumn = 4 * j;
                pixelRow = 8 * i + 4;
                break;
              case 3:
                pixelColumn = 4 * j + 2;
                pixelRow = 4 * i;
                break;
              case 4:
                pixelColumn = 2 * j;
                pixelRow = 4 * i + 2;
                break;
              case 5:
                pixelColumn = 2 * j + 1;
                pixelRow = 2 * i;
                break;
              case 6:
                pixelColumn = j;
                pixelRow = 2 * i + 1;
                break;
            }

            output.Position = ((pixelRow * width + pixelColumn) * bytesPerPixel);
            output.Write(pixel, 0, pixel.Length);
          }
        }
      }

      // Output is returned without rewinding; its position is just past the last pixel written.
      return output;

    }

    /// <summary>
    /// Returns whichever of left, up or upperLeft is nearest to left + up - upperLeft, preferring
    /// left, then up, on ties. Example: left 10, up 20 and upperLeft 15 give p = 15 and return 15;
    /// left 50, up 60 and upperLeft 40 give p = 70 and return 60.
    /// </summary>
    private static int PredictPaeth(int left, int up, int upperLeft)
    {
      int p = left + up - upperLeft;
      int pa = p - left;
      int pb = p - up;
      int pc = p - upperLeft;

      int c1 = pa < 0 ? -pa : pa;
      int c2 = pb < 0 ? -pb : pb;
      int c3 = pc < 0 ? -pc : pc;

      if (c1 > c2 || c1 > c3)
      {
        if (c2 <= c3)
          return up;
        return upperLeft;
      }

      return left;
    }
  }
}
