using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.TrueType;

namespace Mivoza.Pdf.NetStandard
{
    internal class TrueTypeFontFile : TrueTypeFontProgram
    {
        private int wrapperCount = 0;
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="rootCancel">The stream containing TrueType font data.</param>
        internal TrueTypeFontFile(Stream rootCancel)
        {
            userDataSet = rootCancel;
        }

        /// <summary>
        /// Load TrueType font data from the font program stream.
        /// </summary>
        protected override void QuotePackage()
        {
            bool b = true;
            if (userDataSet != null)
            {
                outputCount = new BinaryReader(userDataSet);

                uint scalerType10 = 0x74727565; // true
                uint scalerType = 0x4F54544F; // OTTO
                uint scalerType20 = 0x74746366; // ttcf
                uint scalerType2 = FormatEditor(outputCount);

                if (scalerType2 == scalerType20)
                {
                    FormatEditor(outputCount);
                    uint numFonts = FormatEditor(outputCount);

                    if (wrapperCount < 0 || wrapperCount >= numFonts)
                    {
                        throw new ArgumentOutOfRangeException("fontIndex", "Font index cannot be less than zero or greater than number of fonts in the collection.");
                    }

                    uint[] offsets = new uint[numFonts];
                    for (int i = 0; i < numFonts; i++)
                    {
                        offsets[i] = FormatEditor(outputCount);
                    }

                    long x = outputCount.BaseStream.Seek(offsets[wrapperCount], SeekOrigin.Begin);

                    scalerType2 = FormatEditor(outputCount);
                }

                fontSet = new OffsetTable();
                fontSet.SfntVersion = (float) scalerType2 / 0x00010000;

                if (fontSet.SfntVersion ==1 || scalerType2 == scalerType10 || scalerType2 == scalerType)
                {
                    fontSet.NumTables = OpenVector(outputCount);
                    fontSet.SearchRange = OpenVector(outputCount);
                    fontSet.EntryRange = OpenVector(outputCount);
                    fontSet.RangeShift = OpenVector(outputCount);

                    optionsHeader = new Dictionary<string, DirectoryEntry>();
                    for (int i = 0; i < fontSet.NumTables; i++)
                    {
                        DirectoryEntry directoryEntry = new DirectoryEntry();
                        directoryEntry.Tag = FormatEditor(outputCount);
                        directoryEntry.CheckSum = FormatEditor(outputCount);
                        directoryEntry.Offset = FormatEditor(outputCount);
                        directoryEntry.Length = FormatEditor(outputCount);
                        ResolveXmlFile[directoryEntry.TagName] = directoryEntry;
                    }
                }
                else
                {
                    b = false;
                }
            }

            if (b)
            {
                ExitPane();
                outputCount = null;
            }
        }

        /// <summary>
        /// Gets directory entry for the specified table tag.
        /// </summary>
        /// <param name="rootCancel">The table tag.</param>
        /// <returns>Directory entry.</returns>
        protected override DirectoryEntry AllocateTextFile(string rootCancel)
        {
            DirectoryEntry directoryEntry = null;
            if (ResolveXmlFile.ContainsKey(rootCancel))
            {
                directoryEntry = ResolveXmlFile[rootCancel];
            }
            return directoryEntry;
        }
    }

}
