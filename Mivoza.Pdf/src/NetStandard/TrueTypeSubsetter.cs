/*
 * Builds a new font program from a parsed font's tables. When subsetting, only the glyf outlines
 * of the used glyphs and of their composite components are kept, and loca is rewritten to match.
 * The constructor collects every present table and the subset table list. CreateFontProgram
 * decides whether to subset, runs CreateSubsetTables first because the directory needs the new
 * glyf and loca lengths and checksums, and then writes the offset table, the directory and the
 * table data in that order. CidSet is set only when subsetting ran.
 */
using System;
using System.Text;
using System.IO;

using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

using SysMath = global::System.Math;

namespace Mivoza.Pdf.NetStandard
{
	internal class TrueTypeSubsetter
	{
		/// <summary>
		/// Every tag with a non-null entry, in the font directory's enumeration order.
		/// </summary>
		private string[] allTables;
		private System.Collections.Generic.Dictionary<int, char> usedGlyphs;
		private System.Collections.Generic.Dictionary<string, Mivoza.Pdf.Graphics.Fonts.TrueType.DirectoryEntry> tableDirectory;
		private int indexToLocFormat;
		private int glyphCount;
		private byte[] newLocaTable;
		private byte[] newGlyfTable;
		private bool subsetFont;
		private Mivoza.Pdf.Core.PdfBlockStream cidSetStream;
		/// <summary>
		/// A candidate list that the constructor replaces with the candidates actually present, in
		/// the font directory's order.
		/// </summary>
		private string[] subsetTables = new string[] {"cmap", "cvt ", "fpgm", "glyf", "head", "hhea", "hmtx", "loca", "maxp", "prep"};
		/// <summary>
		/// Indexed by table count: the value is floor(log2 n) for 1 to 32, and a count above 32
		/// falls outside the array.
		/// </summary>
		private int[] entrySelectors = new int[] {
			0, 0, 1, 1, 2, 2, 2, 2, 3, 3, 3, 3, 3, 3, 3, 3, 4, 4, 4, 4, 4,
			4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 5};

		internal TrueTypeSubsetter(TrueTypeFontProgram fontFile, System.Collections.Generic.Dictionary<int, char> glyphs)
		{
			System.Collections.Generic.List<string> listOfRequiredTables = new System.Collections.Generic.List<string>();
			System.Collections.Generic.List<string> listOfOptinalTables = new System.Collections.Generic.List<string>();

			tableDirectory = new System.Collections.Generic.Dictionary<string, Mivoza.Pdf.Graphics.Fonts.TrueType.DirectoryEntry>();

			foreach (System.Collections.Generic.KeyValuePair<string, Mivoza.Pdf.Graphics.Fonts.TrueType.DirectoryEntry> bt in fontFile.TableDirectory)
			{
				if (bt.Value != null)
				{
					tableDirectory[bt.Key] = bt.Value;

					listOfRequiredTables.Add(bt.Key);

					if (Array.IndexOf<string>(this.subsetTables, bt.Key) >= 0)
					{
						listOfOptinalTables.Add(bt.Key);
					}
				}
			}

			this.allTables = listOfRequiredTables.ToArray();
			this.subsetTables = listOfOptinalTables.ToArray();

			// 0 means short loca offsets stored halved and 1 means 32-bit offsets; ReadLocaTable
			// handles both.
			indexToLocFormat = fontFile.Head.IndexToLocFormat;
			glyphCount = (int)fontFile.Maxp.NumGlyphs;

			// The program's own dictionary, so glyphs added here are also seen by the program.
			usedGlyphs = glyphs;

			subsetFont = true;
		}

		internal bool SubsetFont
		{
			get
			{
				return subsetFont;
			}
			set
			{
				subsetFont = value;
			}
		}

		internal PdfBlockStream CidSet
		{
			get
			{
				return cidSetStream;
			}
		}

		/// <summary>
		/// Writes a USHORT in big endian format to the buffer.
		/// </summary>
		void WriteUShort(Stream stream, int value)
		{
			stream.WriteByte((byte)(value >> 8));
			stream.WriteByte((byte)value);
		}

		/// <summary>
		/// Writes a ULONG in big endian format to the buffer.
		/// </summary>
		void WriteULong(Stream stream, int value)
		{
			stream.WriteByte((byte)(value >> 24));
			stream.WriteByte((byte)(value >> 16));
			stream.WriteByte((byte)(value >> 8));
			stream.WriteByte((byte)value);
		}

		/// <summary>
		/// Writes the tag in Ascii equivalent to the stream.
		/// </summary>
		void WriteTag(Stream stream, string tag)
		{
			byte[] output = WinAnsiTableEncoding.Instance.GetBytes(tag);
			stream.Write(output, 0, output.Length);
		}

		/// <summary>
		/// Computes the checksum of an array.
		/// </summary>
		int ComputeChecksum(byte[] data)
		{
			// Sums big-endian 32-bit words with int wraparound; each byte column is summed apart
			// and the sums are shifted into place, so carries still reach higher bytes.
			int wordLength = data.Length / 4;

			int b0 = 0;
			int b1 = 0;
			int b2 = 0;
			int b3 = 0;
			int index = 0;

			for (int i = 0; i < wordLength; i++)
			{
				b3 += data[index++] & 0xff;
				b2 += data[index++] & 0xff;
				b1 += data[index++] & 0xff;
				b0 += data[index++] & 0xff;
			}

			return b0 + (b1 << 8) + (b2 << 16) + (b3 << 24);
		}

		/// <summary>
		/// Generates the offsets to the different glyphs in the font from where they can be found in the font table "glyf".
		/// </summary>
		int[] ReadLocaTable()
		{
			// Holds one entry more than the glyph count, so glyph i spans offsets[i] up to
			// offsets[i + 1].
			int[] offsets = new int[glyphCount + 1];
			byte[] locaTableData = tableDirectory["loca"].TableData;

			if (indexToLocFormat == 0)
			{
				for (int i = 0; i < offsets.Length; i++)
				{
					// Short entries hold half the offset, e.g. bytes 00 0A give 20.
					offsets[i] = ((locaTableData[i * 2] << 8) + locaTableData[i * 2 + 1]) * 2;
				}
			}
			else if (indexToLocFormat == 1)
			{
				for (int i = 0; i < offsets.Length; i++)
				{
					offsets[i] = (locaTableData[i * 4] << 24) +
						(locaTableData[i * 4 + 1] << 16) +
						(locaTableData[i * 4 + 2] << 8) +
						(locaTableData[i * 4 + 3]);
				}
			}

			return offsets;
		}

		/// <summary>
		/// Goes through the font program, tracing composite glyphs recursively, until it is certain which glyphs are to be in the subset font.
		/// </summary>
		void FindCompositeGlyphs(int[] locaTable)
		{
			byte[] glyfTableData = tableDirectory["glyf"].TableData;

			// Keys are copied first because AddCompositeComponents adds to usedGlyphs, which would
			// break an enumeration of it.
			int[] glyphsInList = new int[usedGlyphs.Count];
			usedGlyphs.Keys.CopyTo(glyphsInList, 0);

			for (int i = 0; i < glyphsInList.Length; i++)
				AddCompositeComponents(glyphsInList[i], glyfTableData, locaTable);
		}

		/// <summary>
		/// Adds the components of a composite glyph to the used glyphs.
		/// </summary>
		void AddCompositeComponents(int glyphIndex, byte[] glyfTableData, int[] locaTable)
		{
			// Equal consecutive loca offsets mean the glyph has no outline.
			if (glyphIndex < 0 || glyphIndex + 1 >= locaTable.Length)
				return;

			int glyph = locaTable[glyphIndex];

			if (glyph == locaTable[glyphIndex + 1])
				return;

			int i = glyph;

			if (i < 0 || i > glyfTableData.Length - 2)
				return;

			// A negative numberOfContours marks a composite glyph.
			if ((short)((glyfTableData[i] << 8) + glyfTableData[i + 1]) >= 0)
				return;

			// Skips numberOfContours (2 bytes) and the bounding box (8 bytes) to reach the first
			// component record.
			i += (2 + 8);

			while (true)
			{
				if (i < 0 || i > glyfTableData.Length - 4)
					return;

				int flags = (glyfTableData[i] << 8) + glyfTableData[i + 1];
				i += 2;
				int component = ((glyfTableData[i] << 8) + glyfTableData[i + 1]) & 0xffff;
				i += 2;

				if (!this.usedGlyphs.ContainsKey(component))
				{
					// Components are recorded with a space character and then searched recursively
					// for nested composites. The ContainsKey test stops repeat visits and cycles.
					this.usedGlyphs.Add(component, ' ');
					AddCompositeComponents(component, glyfTableData, locaTable);
				}

				// 0x20 means another component record follows.
				if ((flags & 0x20) == 0)
					return;

				int skip;

				// 0x01 means both arguments are 16-bit (4 bytes); otherwise they are single bytes
				// (2 bytes).
				if ((flags & 1) != 0)
					skip = 4;
				else
					skip = 2;

				// Then 2 bytes for one scale (0x08), 4 for x and y scales (0x40), or 8 for a 2x2
				// matrix (0x80). E.g. flags 0x21 skip 4 bytes.
				if ((flags & 0x08) != 0)
					skip += 2;
				else if ((flags & 0x40) != 0)
					skip += 4;

				if ((flags & 0x80) != 0)
					skip += 8;

				i += skip;
			}
		}

		/// <summary>
		/// Generates a new "glyf" table and an new "index to loc" table.
		/// </summary>
		void CreateSubsetTables()
		{
			// Every glyph keeps a loca entry and unused ones get zero length, so glyph ids do not
			// change.
			int[] newLocaTable = new int[glyphCount + 1];
			int[] locaTable = ReadLocaTable();

			System.IO.MemoryStream tableGlyfOutput = new System.IO.MemoryStream();

			// This must run before the key copy below, since it adds component glyphs.
			FindCompositeGlyphs(locaTable);

			int[] glyphsUsed = new int[usedGlyphs.Count];
			usedGlyphs.Keys.CopyTo(glyphsUsed, 0);
			// Ascending order lets one pointer walk the used list alongside the glyph index.
			Array.Sort(glyphsUsed);

			CreateCidSet(glyphsUsed);

			byte[] glyfTableData = tableDirectory["glyf"].TableData;

			int newGlyfTableSize = 0;
			int listGlyphs = 0;

			for (int k, start, i = 0; i < newLocaTable.Length; i++)
			{
				// E.g. with glyphs 0 and 3 used, of lengths 12 and 20, loca becomes 0, 12, 12, 12,
				// 32, 32 and so on.
				newLocaTable[i] = newGlyfTableSize;

				if (listGlyphs < glyphsUsed.Length && glyphsUsed[listGlyphs] == i)
				{
					listGlyphs++;
					start = locaTable[i];
					k = locaTable[i + 1] - start;

					// A range outside glyf is not copied, so that glyph gets zero length.
					if (k > 0 && start >= 0 && start <= glyfTableData.Length - k)
					{
						tableGlyfOutput.Write(glyfTableData, start, k);
						newGlyfTableSize += k;
					}
				}
			}

			newGlyfTable = tableGlyfOutput.ToArray();
			tableGlyfOutput = null;

			System.IO.MemoryStream newLocaTableOut = new System.IO.MemoryStream();

			for (int i = 0; i < newLocaTable.Length; i++)
			{
				// Copied lengths are differences of even offsets, so halving here is exact.
				if (indexToLocFormat == 0)
					WriteUShort(newLocaTableOut, newLocaTable[i] / 2);
				else
					WriteULong(newLocaTableOut, newLocaTable[i]);
			}

			this.newLocaTable = newLocaTableOut.ToArray();
			newLocaTableOut = null;
		}

		///<summary>
		/// Generates a bit set with one bit for each glyph of the font.
		///</summary>
		void CreateCidSet(int[] glyphsUsed)
		{
			// One bit per glyph, rounded up to whole bytes. E.g. 10 glyphs give two bytes, 0xFF
			// and 0xC0, since 0xFF << 6 keeps the top two bits.
			byte[] cidSetBytes = new byte[(glyphCount + 7) / 8];
			int remainingGlyphs = glyphCount;
			int k = 0;

			for (int i = 0; i < cidSetBytes.Length; i++)
			{
				k = System.Math.Min(8, remainingGlyphs);
				cidSetBytes[i] = (byte)(0xff << (8 - k));
				remainingGlyphs -= 8;
			}

			cidSetStream = new PdfBlockStream();
			cidSetStream.Write(cidSetBytes, 0, cidSetBytes.Length);
		}

		/// <summary>
		/// Produces the computed entries for the table directory.
		/// </summary>
		void WriteOffsetTable(Stream stream)
		{
			// Fonts with CFF outlines are tagged 'OTTO'; the rest get sfnt version 1.0.
			if (tableDirectory.ContainsKey("CFF "))
				WriteULong(stream, 0x4F54544F); // OTTO
			else
				WriteULong(stream, 0x00010000); // 1.0f

			int num_tables = subsetFont ? subsetTables.Length : this.allTables.Length;

			WriteUShort(stream, num_tables);

			// E.g. 10 tables give entrySelector 3, searchRange 128 and rangeShift (10 - 8) * 16 =
			// 32.
			int max = entrySelectors[num_tables];
			WriteUShort(stream, (1 << max) * 16);
			WriteUShort(stream, max);
			WriteUShort(stream, (num_tables - (1 << max)) * 16);
		}

		///<summary>
		/// Produces the whole table directory with computed values for CheckSum, Length and Offset.
		///</summary>
		void WriteTableDirectory(Stream stream)
		{
			int tableLength = 0;

			string[] tablesToWrite = subsetFont ? subsetTables : this.allTables;

			// Holds a data offset, not a checksum. The first table starts after the 12-byte offset
			// table and the 16-byte records, e.g. 172 for 10 tables.
			int checksumOffset = 16 * (tablesToWrite.Length) + 12;

			foreach (string tag in tablesToWrite)
			{
				Mivoza.Pdf.Graphics.Fonts.TrueType.DirectoryEntry table = tableDirectory[tag];

				if (table != null)
				{
					WriteTag(stream, tag);

					if (tag.Equals("glyf") && subsetFont)
					{
						WriteULong(stream, ComputeChecksum(newGlyfTable));
						tableLength = newGlyfTable.Length;
					}
					else if (tag.Equals("loca") && subsetFont)
					{
						WriteULong(stream, ComputeChecksum(newLocaTable));
						tableLength = newLocaTable.Length;
					}
					else{
						// The stored checksum is reused and recomputed only when it is zero.
						int newCheckSum = (int)table.CheckSum;

						if (newCheckSum == 0)
						{
							newCheckSum = ComputeChecksum(table.TableData);
						}

						WriteULong(stream, newCheckSum);
						tableLength = (int)table.Length;						
					}

					WriteULong(stream, checksumOffset);
					WriteULong(stream, tableLength);
					// + binds tighter than &, so a length of 13 advances the offset by 16,
					// matching the padding WriteTables writes.
					checksumOffset += (tableLength + 3 & ~3);
				}
			}
		}

		void WriteTables(Stream stream)
		{
			foreach (string tableToCheck in subsetFont ? subsetTables : this.allTables)
			{
				Mivoza.Pdf.Graphics.Fonts.TrueType.DirectoryEntry dirTable = tableDirectory[tableToCheck];

				if (dirTable != null)
				{
					// Uses the same table selection and order as the directory, so the written
					// offsets match.
					if (tableToCheck.Equals("glyf") && subsetFont)
						stream.Write(newGlyfTable, 0, newGlyfTable.Length);
					else if (tableToCheck.Equals("loca") && subsetFont)
						stream.Write(newLocaTable, 0, newLocaTable.Length);
					else
						stream.Write(dirTable.TableData, 0, dirTable.TableData.Length);

					// Pads each table to a 4-byte boundary, counting from the start of the stream.
					int pad = ((int)stream.Position + 3 & ~3) - (int)stream.Position;

					for (int i = 0; i < pad; i++)
						stream.WriteByte(0);
				}
			}
		}

		internal PdfBlockStream CreateFontProgram()
		{
			PdfBlockStream output = new PdfBlockStream();

			// Fonts with a "CFF " table are written without subsetting.
			if (tableDirectory.ContainsKey("CFF "))
				subsetFont = false;

			if (subsetFont)
				CreateSubsetTables();

			WriteOffsetTable(output);
			WriteTableDirectory(output);
			WriteTables(output);

			return output;
		}
	}
}
