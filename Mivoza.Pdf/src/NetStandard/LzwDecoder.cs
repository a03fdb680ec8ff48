/*
 * Decodes LZW-compressed PDF stream data by reading variable-width codes through a bit reader and
 * writing the expanded bytes to an output stream. Initialize resets a state object that holds the
 * string table and the EarlyChange setting. StartDecoding copies that state into the working
 * fields, and Decode then reads codes until an end marker, the end of the data or a full table.
 * Decode relies on StartDecoding having run first, because it uses codeWidth and the other fields
 * that StartDecoding copies from the state.
 */
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
  internal class LzwDecoder
  {
    LzwDecoderState state;
    BitStreamReader bitReader;
    int initialCodeWidth;
    int codeWidth;
    int code;
    int previousCode;
    int nextFreeSlot;
    int stringLength;

    internal LzwDecoder(PdfCosDictionary parameters) : this(parameters, false)
    {
    }

    internal LzwDecoder(PdfCosDictionary parameters, bool chainedInput)
    {
      this.initialCodeWidth = 9;
      this.Initialize(parameters, chainedInput);
    }

    internal void Initialize(PdfCosDictionary parameters, bool chainedInput)
    {
      // The state object is created once and reused, so a later Initialize rewrites its table in
      // place.
      if (this.state == null)
      {
        this.state = new LzwDecoderState();
      }

      this.state.Finished = false;
      // EarlyChange defaults to 1 when there are no parameters or the key is absent. It is
      // subtracted in the width check in Decode.
      this.state.EarlyChange = parameters == null ? 1 : parameters.GetKeyValueAsInt("/EarlyChange", 1);

      int InitValue;
      // Codes 0 to 255 stand for single bytes with no prefix. Codes 256 and 257 are the reset and
      // end markers, so the first free slot is 258.
      for (InitValue = 0; InitValue < 256; InitValue++)
      {
        this.state.Table[InitValue].LastByte = (byte)InitValue;
        this.state.Table[InitValue].FirstByte = (byte)InitValue;
        this.state.Table[InitValue].Length = 1;
        this.state.Table[InitValue].Prefix = -1;
      }

      for (InitValue = 256; InitValue < this.state.Table.Length; InitValue++)
      {
        this.state.Table[InitValue].LastByte = 0;
        this.state.Table[InitValue].FirstByte = 0;
        this.state.Table[InitValue].Length = 0;
        this.state.Table[InitValue].Prefix = -1;
      }

      this.state.CodeWidth = initialCodeWidth;
      this.state.LastCode = -1;
      this.state.NextFreeSlot = 258/*SymbolsCount*/;
      this.state.PreviousCode = -1;

      if (chainedInput)
      {
        this.bitReader = new ChainedBitStreamReader();
      }
      else
      {
        this.bitReader = new BitStreamReader();
      }
    }

    internal void StartDecoding()
    {
      codeWidth = state.CodeWidth;
      code = state.LastCode;
      previousCode = state.PreviousCode;
      nextFreeSlot = state.NextFreeSlot;
      stringLength = 0;
    }

    internal void Decode(Stream input, Stream output)
    {
      this.bitReader.SetStream(input);

      while (!this.state.Finished)
      {
        code = this.bitReader.ReadBits(codeWidth);

        // A result of -1 stops this call but leaves Finished unset, unlike the end-of-data and
        // end-marker cases.
        if (code == -1)
        {
          break;
        }

        // Reaching the end of the input stream finishes decoding only when the bit reader also
        // reports that it has no more data.
        if (input.Length == input.Position)
        {
          if (this.bitReader.NoMoreData)
          {
            this.state.Finished = true;
            break;
          }
        }

        if (code == 257/*EofMark*/)
        {
          this.state.Finished = true;
          break;
        }

        if (code == 256/*DictionaryResetMark*/)
        {
          codeWidth = initialCodeWidth;
          nextFreeSlot = 258/*SymbolsCount*/;
          previousCode = -1;
        }
        else
        {
          // The first code after a start or a reset adds no table entry. It is only written out.
          if (previousCode == -1)
          {
            previousCode = code;
          }
          else
          {
            if (nextFreeSlot >= this.state.Table.Length)
            {
              break;
            }

            this.state.Table[nextFreeSlot].Prefix = previousCode;
            this.state.Table[nextFreeSlot].FirstByte = this.state.Table[previousCode].FirstByte;
            this.state.Table[nextFreeSlot].Length = (ushort)(this.state.Table[previousCode].Length + 1);

            if (code < nextFreeSlot)
            {
              this.state.Table[nextFreeSlot].LastByte = this.state.Table[code].FirstByte;
            }
            else if (code == nextFreeSlot)
            {
              this.state.Table[nextFreeSlot].LastByte = this.state.Table[nextFreeSlot].FirstByte;
            }

            nextFreeSlot++;

            // With width 9 and EarlyChange 1, the limit is 512 - 1 - 1 = 510, so the width becomes
            // 10 once nextFreeSlot reaches 511. With EarlyChange 0, this happens at 512.
            if (nextFreeSlot > ((1 << codeWidth) - this.state.EarlyChange) - 1)
            {
              codeWidth++;

              if (codeWidth > 12/*MaxCodeLength*/)
              {
                codeWidth = 12/*MaxCodeLength*/;
              }
            }

            previousCode = code;
          }

          // The Prefix links are followed back from the code, and the buffer is filled from its
          // end so the bytes come out in order. The walk stops at a single-byte code, whose prefix
          // is -1, or at the start of the buffer.
          if (code > 255)
          {
            stringLength = this.state.Table[code].Length;
            this.state.WriteIndex = 0;
            this.state.StringLength = stringLength;

            int index = this.state.StringLength;
            do
            {
              this.state.StringBuffer[--index] = this.state.Table[code].LastByte;
              code = this.state.Table[code].Prefix;
            } while ((code >= 0) && (index > 0));
          }
          else
          {
            this.state.StringBuffer[0] = (byte)code;
            this.state.WriteIndex = 0;
            this.state.StringLength = 1;
          }

          while (this.state.WriteIndex < this.state.StringLength)
          {
            output.WriteByte(this.state.StringBuffer[this.state.WriteIndex]);
            this.state.WriteIndex++;
          }
        }
      }
    }
  }
}
