using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Mivoza.Pdf.Graphics.Fonts.TrueType
{
#if !PORTABLE
    [EditorBrowsable(EditorBrowsableState.Never)]
#endif
    public class OffsetTable
    {
        public double SfntVersion;
        public UInt16 NumTables;
        public UInt16 SearchRange;
        public UInt16 EntryRange;
        public UInt16 RangeShift;
    }

#if !PORTABLE
    [EditorBrowsable(EditorBrowsableState.Never)]
#endif
    public class DirectoryEntry
    {
        public UInt32 Tag;
        public UInt32 CheckSum;
        public UInt32 Offset;
        public UInt32 Length;
        public Byte[] TableData;

        public string TagName
        {
            get
            {
                uint tagUint = Tag;
                return string.Format("{0}{1}{2}{3}",
                    (char)((tagUint >> 24) & 0xff),
                    (char)((tagUint >> 16) & 0xff),
                    (char)((tagUint >> 8) & 0xff),
                    (char)(tagUint & 0xff));
            }
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}; Tag: {1}; Offset: {2}; Length: {3}", this.TagName, this.Tag, this.Offset, this.Length);
        }
    }

#if !PORTABLE
    [EditorBrowsable(EditorBrowsableState.Never)]
#endif
    public class HeadTable
    {
        public double Version;
        public double FontRevision;
        public UInt16 Flags;
        public UInt16 UnitsPerEm;
        public int Created1;
        public int Created2;
        public int Modified1;
        public int Modified2;
        public double[] Bounds;
        public UInt16 MacStyle;
        public int IndexToLocFormat;
        public int GlyphDataFormat;

    }

#if !PORTABLE
    [EditorBrowsable(EditorBrowsableState.Never)]
#endif
    public class MaxpTable
    {
        public double Version;
        public UInt32 NumGlyphs;
    }

#if !PORTABLE
    [EditorBrowsable(EditorBrowsableState.Never)]
#endif
    public class PostTable
    {
        public double Version;
        public double ItalicAngle;
        public int UnderlinePosition;
        public int UnderlineThickness;
        public UInt32 IsFixedPitch;
        public string[] GlyphNames;
    }

#if !PORTABLE
    [EditorBrowsable(EditorBrowsableState.Never)]
#endif
    public class OS2Table
    {
        public Int16 AvgCharWidth;
        public int WeightClass;
        public int WidthClass;
        public Int16 Type;
        public short SubscriptXSize;
        public short SubscriptYSize;
        public short SubscriptXOffset;
        public short SubscriptYOffset;
        public short SuperscriptXSize;
        public short SuperscriptYSize;
        public short SuperscriptXOffset;
        public short SuperscriptYOffset;
        public short StrikeoutSize;
        public short StrikeoutPosition;
        public short FamilyClass;
        public Byte[] Panose;
        public Byte[] VendorID;
        public int Selection;
        public int FirstCharIndex;
        public int LastCharIndex;
        public short TypoAscender;
        public short TypoDescender;
        public short TypoLineGap;
        public short TypoLeading;
        public int WinAscent;
        public int WinDescent;
        public int CodePageRange1;
        public int CodePageRange2;
        public int XHeight;
        public int CapHeight;
    }

#if !PORTABLE
    [EditorBrowsable(EditorBrowsableState.Never)]
#endif
    public class EncodingRecord
    {
        public UInt16 PlatformID;
        public UInt16 EncodingID;
        public int Offset;
        public UInt16 Language;
        public UInt16 Format;

        public Dictionary<int, int> EncodingMap = new Dictionary<int, int>();
    }

#if !PORTABLE
    [EditorBrowsable(EditorBrowsableState.Never)]
#endif
    public class CmapTable
    {
        public double Version;
        public UInt16 NumTables;
        public EncodingRecord[] EncodingRecords;
    }

#if !PORTABLE
    [EditorBrowsable(EditorBrowsableState.Never)]
#endif
    public class HheaTable
    {
        public int Ascender;
        public int Descender;
        public int LineGap;
        public int AdvanceWidthMax;
        public int MinLeftSideBearing;
        public int MinRightSideBearing;
        public int XMaxExtent;
        public int CaretSlopRise;
        public int CaretSlopRun;
        public int CaretOffset;
        public int NumberOfHMetrics;
    }

#if !PORTABLE
    [EditorBrowsable(EditorBrowsableState.Never)]
#endif
    public class HmtxTable
    {
        public UInt16[] Widths;
        public UInt16[] AdvanceWidth;
    }

}
