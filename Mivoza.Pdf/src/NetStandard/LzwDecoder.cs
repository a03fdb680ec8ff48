using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
  internal class LzwDecoder
  {
    LzwDecoderState rootCancel;
    BitStreamReader userDataSet;
    int outputCount;
    int variableSet;
    int lockInstance;
    int fontSet;
    int currentSyncObject;
    int generatorPosition;

    internal LzwDecoder(PdfCosDictionary rootCancel) : this(rootCancel, false)
    {
    }

    internal LzwDecoder(PdfCosDictionary rootCancel, bool userDataSet)
    {
      this.outputCount = 9;
      this.ProcessVector(rootCancel, userDataSet);
    }

    internal void ProcessVector(PdfCosDictionary rootCancel, bool userDataSet)
    {
      if (this.rootCancel == null)
      {
        this.rootCancel = new LzwDecoderState();
      }

      this.rootCancel.CloneProject = false;
      // EarlyChange defaults to 1 when there is no dictionary.
      this.rootCancel.PrintCommand = rootCancel == null ? 1 : rootCancel.GetKeyValueAsInt("/EarlyChange", 1);

      int InitValue;
      for (InitValue = 0; InitValue < 256; InitValue++)
      {
        this.rootCancel.EditActivator[InitValue].IncreaseDrive = (byte)InitValue;
        this.rootCancel.EditActivator[InitValue].LoadServer = (byte)InitValue;
        // Single-byte entries have length 1 and no prefix.
        this.rootCancel.EditActivator[InitValue].TestPlugin = 1;
        this.rootCancel.EditActivator[InitValue].BatchBuildTextFile = -1;
      }

      for (InitValue = 256; InitValue < this.rootCancel.EditActivator.Length; InitValue++)
      {
        this.rootCancel.EditActivator[InitValue].IncreaseDrive = 0;
        this.rootCancel.EditActivator[InitValue].LoadServer = 0;
        this.rootCancel.EditActivator[InitValue].TestPlugin = 0;
        this.rootCancel.EditActivator[InitValue].BatchBuildTextFile = -1;
      }

      this.rootCancel.ReplaceResource = outputCount;
      this.rootCancel.UncheckStore = -1;
      // 256 and 257 are the reset and end markers, so new entries start at 258.
      this.rootCancel.BatchBuildFile = 258/*SymbolsCount*/;
      this.rootCancel.OpenRegistry = -1;

      if (userDataSet)
      {
        this.userDataSet = new ChainedBitStreamReader();
      }
      else
      {
        this.userDataSet = new BitStreamReader();
      }
    }

    /// <summary>
    /// Copies the starting state; run this before decoding, otherwise the code width is still 0.
    /// </summary>
    internal void PrintCommand()
    {
      variableSet = rootCancel.ReplaceResource;
      lockInstance = rootCancel.UncheckStore;
      fontSet = rootCancel.OpenRegistry;
      currentSyncObject = rootCancel.BatchBuildFile;
      generatorPosition = 0;
    }

    internal void ReplaceResource(Stream rootCancel, Stream userDataSet)
    {
      this.userDataSet.SetStream(rootCancel);

      while (!this.rootCancel.CloneProject)
      {
        lockInstance = this.userDataSet.ReadBits(variableSet);

        if (lockInstance == -1)
        {
          break;
        }

        // Ends only when the input is at its end and the bit reader has nothing left.
        if (rootCancel.Length == rootCancel.Position)
        {
          if (this.userDataSet.NoMoreData)
          {
            this.rootCancel.CloneProject = true;
            break;
          }
        }

        if (lockInstance == 257/*EofMark*/)
        {
          this.rootCancel.CloneProject = true;
          break;
        }

        if (lockInstance == 256/*DictionaryResetMark*/)
        {
          variableSet = outputCount;
          currentSyncObject = 258/*SymbolsCount*/;
          fontSet = -1;
        }
        else
        {
          // The first code after a reset or at start has no previous string, so it adds no table
          // entry.
          if (fontSet == -1)
          {
            fontSet = lockInstance;
          }
          else
          {
            // When the table is full, decoding stops instead of overwriting entries.
            if (currentSyncObject >= this.rootCancel.EditActivator.Length)
            {
              break;
            }

            this.rootCancel.EditActivator[currentSyncObject].BatchBuildTextFile = fontSet;
            this.rootCancel.EditActivator[currentSyncObject].LoadServer = this.rootCancel.EditActivator[fontSet].LoadServer;
            this.rootCancel.EditActivator[currentSyncObject].TestPlugin = (ushort)(this.rootCancel.EditActivator[fontSet].TestPlugin + 1);

            if (lockInstance < currentSyncObject)
            {
              this.rootCancel.EditActivator[currentSyncObject].IncreaseDrive = this.rootCancel.EditActivator[lockInstance].LoadServer;
            }
            else if (lockInstance == currentSyncObject)
            {
              this.rootCancel.EditActivator[currentSyncObject].IncreaseDrive = this.rootCancel.EditActivator[currentSyncObject].LoadServer;
            }

            currentSyncObject++;

            // Widen codes once the next free slot passes (1 << width) - EarlyChange - 1. At nine
            // bits with EarlyChange 1 this happens when the slot reaches 511; with EarlyChange 0
            // it happens at 512.
            if (currentSyncObject > ((1 << variableSet) - this.rootCancel.PrintCommand) - 1)
            {
              variableSet++;

              // Width is capped at twelve bits and never grows further.
              if (variableSet > 12/*MaxCodeLength*/)
              {
                variableSet = 12/*MaxCodeLength*/;
              }
            }

            fontSet = lockInstance;
          }

          if (lockInstance > 255)
          {
            generatorPosition = this.rootCancel.EditActivator[lockInstance].TestPlugin;
            this.rootCancel.ExitFunction = 0;
            this.rootCancel.ReplaceSelection = generatorPosition;

            int NumComponents = this.rootCancel.ReplaceSelection;
            // Fills the buffer from the end, following prefix links. The entry length gives the
            // starting index.
            do
            {
              this.rootCancel.FormatSolution[--NumComponents] = this.rootCancel.EditActivator[lockInstance].IncreaseDrive;
              lockInstance = this.rootCancel.EditActivator[lockInstance].BatchBuildTextFile;
            } while ((lockInstance >= 0) && (NumComponents > 0));
          }
          else
          {
            this.rootCancel.FormatSolution[0] = (byte)lockInstance;
            this.rootCancel.ExitFunction = 0;
            this.rootCancel.ReplaceSelection = 1;
          }

          while (this.rootCancel.ExitFunction < this.rootCancel.ReplaceSelection)
          {
            userDataSet.WriteByte(this.rootCancel.FormatSolution[this.rootCancel.ExitFunction]);
            this.rootCancel.ExitFunction++;
          }
        }
      }
    }
  }
}
