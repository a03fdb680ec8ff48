/*
 * Builds and describes composite fonts for a fixed set of built-in faces, together with the shared
 * font base class, a metrics holder and a factory that picks a font class from a parsed font
 * dictionary. A built-in face's enum value is shifted to an index that selects a base font name,
 * and that index divided by four selects a row in each per-family table. CreateFontDictionary
 * assembles a Type0 dictionary with one CIDFontType2 descendant from those rows. LoadFontMetrics
 * then reads the descriptor back out of that dictionary, or out of one loaded from a document,
 * into a PdfFontMetrics. The composite font measures characters with fixed widths, fits text to a
 * width one character at a time, and writes hex strings of two-byte codes. The base class measures
 * through GetCharWidth and writes escaped literal strings.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.NetStandard;

#pragma warning disable 1591

namespace Mivoza.Pdf.NetStandard
{
/// <summary>
/// Composite font whose codes are each character's UTF-16 value written as two big-endian bytes;
/// codes below 256 measure half as wide as all others.
/// </summary>
internal class CjkStandardFont : PdfFont
{
    /// <summary>
    /// Index from 0 to 31 into CjkStandardFontData.baseFontNames; divided by four it picks the
    /// family row of every other table. The dictionary constructor does not set it.
    /// </summary>
    private CjkFontIndex fontId;

    internal CjkStandardFont(PdfStandardFontFace fontId, double size) : base()
    {
        // Face values for these fonts start at 100, so face value 105 gives index 5, and 5 / 4 = 1
        // selects the second family row.
        int index = (int) fontId;
        this.fontId = (CjkFontIndex) (index - 100);

        Size = size;

        // LoadFontMetrics reads the descriptor out of FontDictionary, so the dictionary has to
        // exist before the next call.
        FontDictionary = CreateFontDictionary();
        
        LoadFontMetrics();
    }

    /// <summary>
    /// Wraps a Type0 dictionary whose base font name matched the built-in list; only the dictionary
    /// and the metrics are set here, not Size.
    /// </summary>
    internal CjkStandardFont(PdfCosDictionary fontCosObject) : base()
    {
        FontDictionary = fontCosObject;

        LoadFontMetrics();
    }

    internal override double GetCharWidth(char value)
    {
        return GetCjkCharWidth(value);
    }

    /// <summary>
    /// Widths are in thousandths of the font size: at Size 12, 'A' measures 500 * 12 / 1000 = 6,
    /// and any character at or above 256 measures 12.
    /// </summary>
    internal double GetCjkCharWidth(char value)
    {
        if (value < 256)
        {
            return 500;
        }
        
        return 1000;
    }

    /// <summary>
    /// Returns the Type0 dictionary, which holds a one-element DescendantFonts array with the
    /// CIDFontType2 dictionary, which in turn holds CIDSystemInfo and FontDescriptor.
    /// </summary>
    PdfCosDictionaryContainer CreateFontDictionary()
    {
        int index = (int) fontId;
        // Four style variants share one family row: indexes 4 to 7 all use row 1.
        int descendantFontIndex = index / 4;

        PdfCosDictionary fontStyle = new PdfCosDictionary();
        // The fourth column of the cidSystemInfo row is written as /Panose inside a /Style
        // dictionary on the descriptor.
        fontStyle[PdfNames.Panose] = new PdfCosString(CjkStandardFontData.cidSystemInfo[descendantFontIndex][3]);

        PdfCosDictionaryContainer fontDescriptor = new PdfCosDictionaryContainer();
        fontDescriptor[PdfNames.Type] = PdfNames.FontDescriptor;
        fontDescriptor[PdfNames.FontName] = new PdfCosName(CjkStandardFontData.baseFontNames[index]);
        fontDescriptor[PdfNames.Flags] = new PdfCosNumber(CjkStandardFontData.flags[descendantFontIndex]);
        fontDescriptor[PdfNames.FontBBox] = new PdfCosRawString(CjkStandardFontData.fontBBoxes[descendantFontIndex]);
        // Metrics columns in order: italic angle, ascent, descent, leading, cap height, x-height,
        // StemV, StemH, average width, maximum width, missing width.
        fontDescriptor[PdfNames.ItalicAngle] = new PdfCosNumber(CjkStandardFontData.metrics[descendantFontIndex][0]);
        fontDescriptor[PdfNames.Ascent] = new PdfCosNumber(CjkStandardFontData.metrics[descendantFontIndex][1]);
        fontDescriptor[PdfNames.Descent] = new PdfCosNumber(CjkStandardFontData.metrics[descendantFontIndex][2]);
        fontDescriptor[PdfNames.Leading] = new PdfCosNumber(CjkStandardFontData.metrics[descendantFontIndex][3]);
        fontDescriptor[PdfNames.CapHeight] = new PdfCosNumber(CjkStandardFontData.metrics[descendantFontIndex][4]);
        fontDescriptor[PdfNames.XHeight] = new PdfCosNumber(CjkStandardFontData.metrics[descendantFontIndex][5]);
        fontDescriptor[PdfNames.StemV] = new PdfCosNumber(CjkStandardFontData.metrics[descendantFontIndex][6]);
        fontDescriptor[PdfNames.StemH] = new PdfCosNumber(CjkStandardFontData.metrics[descendantFontIndex][7]);
        fontDescriptor[PdfNames.AvgWidth] = new PdfCosNumber(CjkStandardFontData.metrics[descendantFontIndex][8]);
        fontDescriptor[PdfNames.MaxWidth] = new PdfCosNumber(CjkStandardFontData.metrics[descendantFontIndex][9]);
        fontDescriptor[PdfNames.MissingWidth] = new PdfCosNumber(CjkStandardFontData.metrics[descendantFontIndex][10]);
        fontDescriptor[PdfNames.Style] = fontStyle;

        PdfCosDictionary cidSystemInfo = new PdfCosDictionary();
        cidSystemInfo[PdfNames.Registry] = new PdfCosString(CjkStandardFontData.cidSystemInfo[descendantFontIndex][0]);
        cidSystemInfo[PdfNames.Ordering] = new PdfCosString(CjkStandardFontData.cidSystemInfo[descendantFontIndex][1]);
        // The supplement is stored as a raw string, so it is written unquoted as a number rather
        // than as a PDF string.
        cidSystemInfo[PdfNames.Supplement] = new PdfCosRawString(CjkStandardFontData.cidSystemInfo[descendantFontIndex][2]);
        
        PdfCosDictionaryContainer descendantFont = new PdfCosDictionaryContainer();
        descendantFont[PdfNames.Type] = PdfNames.Font;
        descendantFont[PdfNames.Subtype] = PdfNames.CIDFontType2;
        descendantFont[PdfNames.BaseFont] = new PdfCosName(CjkStandardFontData.baseFontNames[index]);
        descendantFont[PdfNames.CIDSystemInfo] = cidSystemInfo;
        descendantFont[PdfNames.FontDescriptor] = fontDescriptor;
        // The /W text from the table is written verbatim as the width array; /DW of 1000 applies
        // to every code it does not list.
        descendantFont[PdfNames.W]= new PdfCosRawString(CjkStandardFontData.widths[descendantFontIndex]);
        descendantFont[PdfNames.DW] = new PdfCosNumber(1000d);

        PdfCosDictionaryContainer type0Font = new PdfCosDictionaryContainer
        {
            [PdfNames.Type] = PdfNames.Font,
            [PdfNames.Subtype] = PdfNames.Type0,
            [PdfNames.Encoding] = new PdfCosName(CjkStandardFontData.encodingNames[descendantFontIndex]),
            [PdfNames.BaseFont] = new PdfCosName(CjkStandardFontData.baseFontNames[index])
        };

        // /DescendantFonts must be an array, even though it holds only one dictionary.
        PdfCosArray arrayCidFonts = new PdfCosArray();
        arrayCidFonts.Add(descendantFont);
        type0Font[PdfNames.DescendantFonts] = arrayCidFonts;

        return type0Font;
    }

    void LoadFontMetrics()
    {
        // Walks DescendantFonts[0] to its FontDescriptor. If any link is missing or has another
        // type, the chain throws NullReferenceException.
        PdfCosDictionary descendantFontDictionary = ((((FontDictionary[PdfNames.DescendantFonts] as PdfCosArray)[0]) as PdfCosDictionary)[PdfNames.FontDescriptor]) as PdfCosDictionary;
        // Drops the leading slash of /FontName and then unescapes the rest of the name.
        string name = SyntaxHelper.UnescapeName(descendantFontDictionary.GetKeyValueAsString("/FontName", @"/").Substring(1));

        PdfCosArray fontBBox = descendantFontDictionary[PdfNames.FontBBox] as PdfCosArray;
        // Descriptors parsed from a document hold the box as an array, while those built by
        // CreateFontDictionary hold raw text of the form "[a b c d]", which is parsed below.
        if (fontBBox == null)
        {
            PdfCosRawString fontBboxRaw = descendantFontDictionary[PdfNames.FontBBox] as PdfCosRawString;
            if (fontBboxRaw != null)
            {
                // Splitting on spaces and brackets leaves just the four numbers; any other token
                // count leaves fontBBox null.
                string[] values = fontBboxRaw.Value.Split(new char[] {' ', '[', ']'}, StringSplitOptions.RemoveEmptyEntries);
                if (values.Length == 4)
                {
                    fontBBox = new PdfCosArray();
                    double numericValue = 0;
                    for (int index = 0; index < values.Length; index++)
                    {
                        // A token that fails to parse still adds an entry, with value 0, because
                        // TryParse sets its output to 0 on failure.
                        bool IsNumber = double.TryParse(values[index], NumberStyles.Float, CultureInfo.InvariantCulture, out numericValue);
                        fontBBox.Add(new PdfCosNumber(numericValue));
                    }
                }
            }
        }
        
        if (fontBBox == null)
        {
            // Used when there is neither an array nor a four-number text.
            fontBBox = new PdfCosArray(new double[] {0, 0, 1000, 1000});    
        }

        // Any key missing from the descriptor reads as 0.
        double ascent = descendantFontDictionary.GetKeyValueAsDouble("/Ascent", 0); 
        double descent = descendantFontDictionary.GetKeyValueAsDouble("/Descent", 0);
        double leading = descendantFontDictionary.GetKeyValueAsDouble("/Leading", 0); 
        double capHeight = descendantFontDictionary.GetKeyValueAsDouble("/CapHeight", 0);  
        double xHeight = descendantFontDictionary.GetKeyValueAsDouble("/XHeight", 0); 
        double stemV = descendantFontDictionary.GetKeyValueAsDouble("/StemV", 0);  
        double stemH = descendantFontDictionary.GetKeyValueAsDouble("/StemH", 0);
        double avgWidth = descendantFontDictionary.GetKeyValueAsDouble("/AvgWidth", 0); 
        double maxWidth = descendantFontDictionary.GetKeyValueAsDouble("/MaxWidth", 0); 

        // The leading value fills the constructor's height parameter.
        fontMetrics = new PdfFontMetrics(name, ascent, descent, leading, capHeight, xHeight, stemV, stemH, avgWidth, maxWidth, fontBBox.ToDoubleArray());
    }

    /// <summary>
    /// Scales the table's cap height by Size / 1000: a cap height of 700 at Size 10 gives 7.
    /// </summary>
    internal override double CapHeight
    {
        get
        {
            int index = (int) fontId;
            int descendantFontIndex = index / 4;
            return Size * CjkStandardFontData.metrics[descendantFontIndex][4] / 1000;
        }
    }

    internal override double LineHeight
    {
        get
        {
            return Size;
        }
    }

    internal override bool SortDockingPane
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Returns how many characters of text fit on one line of the given width, measuring each
    /// character as GetCharWidth * Size / 1000.
    /// </summary>
    protected internal override int GetFittedTextLength(string text, double width, PdfStringLayoutOptions slo)
    {
        int textLength = text.Length;
        int index = 0;
        int i = 0, k = 0, indexOfNewLine = -1;
        double currentWidth = 0;
        const string wordBoundarySymbols = " \r\n";
        int actualLineLength = 0;

        while (index < textLength)
        {
            // i is set to the character under test at the start of each pass, so after an overflow
            // break it equals index.
            i = index;
            if (text[index] == ' ')
            {
                // k keeps the position of the last space seen.
                k = index;
            }

            // A line break ends the scan before its width is added; the line break itself is
            // counted in the result below.
            if (text[index] == '\r' || text[index] == '\n')
            {
                indexOfNewLine = index;
                break;
            }

            double symbolWidth = GetCharWidth(text[index]) * Size / 1000;
            if (currentWidth + symbolWidth > width)
            {
                break;
            }
                
            currentWidth += symbolWidth;
            index += 1;
        }

        // The newline is counted so the next line starts after it: "ab\ncd" with ample width
        // returns 3.
        if (indexOfNewLine == index)
        {
            actualLineLength = indexOfNewLine + 1;
        }
        else if (i == index || index == textLength)
        {
            // Counts the characters that fit: at Size 10, with a width of 12, 'a' and 'b' total
            // 10, 'c' would reach 15, so the result is 2.
            actualLineLength = index;
        }
        else if (i == 0)
        {
            if (k == 0)
            {
                int newLineIndex = text.IndexOfAny(wordBoundarySymbols.ToCharArray(), k);
                if (newLineIndex == -1)
                {
                    actualLineLength = text.Length;
                }
                else
                {
                    actualLineLength = newLineIndex + 1;
                }
            }
            else
            {
                actualLineLength = k + 1;
            }
        }
        else
        {
            actualLineLength = i + 1;
        }

        return actualLineLength;
    }

    /// <summary>
    /// Writes a hex string with four hex digits per character: "A中" becomes "&lt;00414E2D&gt;".
    /// </summary>
    internal override byte[] EncodeString(string value, bool force)
    {
        StringBuilder textString = new StringBuilder("<");
        for (int index = 0; index < value.Length; index++)
        {
            int glyphId = value[index];
            // The high byte goes first, then the low byte, so each code is big-endian.
            textString.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", (glyphId >> 8) & 255, glyphId & 255);
        }
        
        StringBuilder stringBuilder = textString.Append(">");
        // The result is ASCII hex text, turned into bytes through the WinAnsi table.
        return WinAnsiTableEncoding.Instance.GetBytes(textString.ToString());
    }
        
    /// <summary>
    /// Spreads the gap between wordSpacingValue and the text's width evenly over its spaces, in
    /// thousandths of the font size.
    /// </summary>
    internal override byte[] EncodeJustifiedString(string value, double wordSpacingValue, bool force)
    {
        int wordsCount = 0;
        int index;
        for (index = 0; index < value.Length; index++)
        {
            if (value[index] == ' ')
            {
                wordsCount += 1;
            }
        }
        
        string wordSpaceOperator = "";
        if (wordsCount > 0)
        {
            // For a target of 100, a text width of 90, 2 spaces and Size 10: 1000 * 10 / 2 / 10 =
            // 500, which gives ">-500<".
            double wordSpaceAdjustmentValue = 1000 * (wordSpacingValue - GetTextWidth(value)) / wordsCount / Size;
            // The adjustment closes the hex string, adds a number and reopens the string. In a PDF
            // TJ array, a negative number moves the next glyph to the right in horizontal writing.
            wordSpaceOperator = string.Format(CultureInfo.InvariantCulture, ">-{0:0.######}<", wordSpaceAdjustmentValue);
        }

        StringBuilder textString = new StringBuilder("<");
        for (index = 0; index < value.Length; index++)
        {
            if (value[index] == ' ')
            {
                // The adjustment is inserted before the space's code, so the space glyph is still
                // drawn.
                StringBuilder stringBuilder = textString.Append(wordSpaceOperator);
            }

            int glyphId = value[index];
            StringBuilder stringBuilder1 = textString.AppendFormat(CultureInfo.InvariantCulture,"{0:X02}{1:X02}", (glyphId >> 8) & 255, glyphId & 255);
        }
        
        StringBuilder stringBuilder2 = textString.Append(">");

        return WinAnsiTableEncoding.Instance.GetBytes(textString.ToString());
    }
}

/// <summary>
/// Static tables. baseFontNames is indexed by font index; every other table is indexed by family
/// row, which is the font index divided by four.
/// </summary>
internal class CjkStandardFontData{
    /// <summary>
    /// Thirty-two names, four per family in the order plain, Bold, Italic, BoldItalic.
    /// </summary>
    internal static string[] baseFontNames = {
        "/HeiseiKakuGo-W5",
        "/HeiseiKakuGo-W5,Bold",
        "/HeiseiKakuGo-W5,Italic",
        "/HeiseiKakuGo-W5,BoldItalic",
        "/HeiseiMin-W3",
        "/HeiseiMin-W3,Bold",
        "/HeiseiMin-W3,Italic",
        "/HeiseiMin-W3,BoldItalic",
        "/KozMinPr6N-Regular",
        "/KozMinPr6N-Regular,Bold",
        "/KozMinPr6N-Regular,Italic",
        "/KozMinPr6N-Regular,BoldItalic",
        "/HYGoThic-Medium",
        "/HYGoThic-Medium,Bold",
        "/HYGoThic-Medium,Italic",
        "/HYGoThic-Medium,BoldItalic",
        "/HYSMyeongJo-Medium",
        "/HYSMyeongJo-Medium,Bold",
        "/HYSMyeongJo-Medium,Italic",
        "/HYSMyeongJo-Medium,BoldItalic",
        "/MHei-Medium",
        "/MHei-Medium,Bold",
        "/MHei-Medium,Italic",
        "/MHei-Medium,BoldItalic",
        "/MSung-Light",
        "/MSung-Light,Bold",
        "/MSung-Light,Italic",
        "/MSung-Light,BoldItalic",
        "/STSong-Light",
        "/STSong-Light,Bold",
        "/STSong-Light,Italic",
        "/STSong-Light,BoldItalic"
    };
    
    /// <summary>
    /// Each row holds the registry, ordering, supplement and a style string that is written as
    /// /Panose.
    /// </summary>
    internal static string[][] cidSystemInfo = {
        new[]
        {
            "Adobe", "Japan1", "2", ""
        },
        new[]
        {
            "Adobe", "Japan1", "2", ""
        },
        new[]
        {
            "Adobe", "Japan1", "5", ""
        },
        new[]
        {
            "Adobe", "Korea1", "1", ""
        },
        new[]
        {
            "Adobe", "Korea1", "1", ""
        },
        new[]
        {
            "Adobe", "CNS1", "0", ""
        },
        new[]
        {
            "Adobe", "CNS1", "0", ""
        },
        new[]
        {
            "Adobe", "GB1", "2", ""
        }
    };
    
    /// <summary>
    /// The encoding name written on the Type0 dictionary for each family row.
    /// </summary>
    internal static string[] encodingNames = {
        "/UniJIS-UCS2-H",
        "/UniJIS-UCS2-H",
        "/UniJIS-UTF16-H",
        "/UniKS-UCS2-H",
        "/UniKS-UCS2-H",
        "/UniCNS-UCS2-H",
        "/UniCNS-UCS2-H",
        "/UniGB-UCS2-H"
    };
    
    /// <summary>
    /// Width-array text written verbatim as /W on the descendant font.
    /// </summary>
    internal static string[] widths = {
        "[ 1 95 500 231 632 500 ]",
        "[ 1 95 500 231 632 500 ]",
        "[ 1 95 500 231 632 500 ]",
        "[ 1 95 500 8094 8190 500 ]",
        "[ 1 95 500 8094 8190 500 ]",
        "[ 1 95 500 13648 13742 500 ]",
        "[ 1 95 500 13648 13742 500 ]",
        "[ 1 95 500 814 939 500 7712 [ 500 ] 7716 [ 500 ] ]"
    };
    
    /// <summary>
    /// Written as the descriptor's /Flags.
    /// </summary>
    internal static int[] flags = {
        04, 06, 34, 04, 06, 04, 06, 06
    };
    
    /// <summary>
    /// Box text that LoadFontMetrics parses back into four numbers.
    /// </summary>
    internal static string[] fontBBoxes =  {
        "[-92 -250 1010 922]",
        "[-123 -257 1001 910]",
        "[-437 -340 1144 1317]",
        "[-6 -145 1003 880]",
        "[0 -148 1001 880]",
        "[-45 -250 1015 887]",
        "[-160 -249 1015 888]",
        "[-25 -254 1000 880]"
    };
             
    /// <summary>
    /// Column order matches the keys assigned in CreateFontDictionary; column 4 also feeds
    /// CapHeight.
    /// </summary>
    internal static double[][] metrics = {
        new double[] {
            0, 875, -125,250,718,500,93,93,689,1000, 500
        },
        new double[] {
            0, 857, -143,250,718,500,93,93,702,1000, 500
        },
        new double[] {
            0, 1317, -340,250,742,501,80,00,500,1000, 500
        },
        new double[] {
            0, 880, -120,250,880,616,93,93,1000,1000, 500
        },
        new double[] {
            0, 880, -120,250,880,616,093,93,1000,1000, 500
        },
        new double[] {
            0, 880, -120,250,880,616,93,93,1000,1000, 500
        },
        new double[] {
            0, 880, -120,250,880,616,93,93,1000,1000, 500
        },
        new double[] {
            0, 880, -120,250,880,616,93,93,1000,1000, 500
        },
    };
    }
}
    
namespace Mivoza.Pdf.Graphics
{
/// <summary>
/// Base for every font type. It holds the font dictionary, metrics and style state, measures text
/// through GetCharWidth, and chooses a subclass in FromDictionary.
/// </summary>
public abstract class PdfFont
{
    /// <summary>
    /// A random tag of the form "/ABCDEF+" created in the constructor.
    /// </summary>
    protected string label;
    protected PdfEncoding encoding;
    protected PdfFontMetrics fontMetrics;
    PdfCosDictionary fontDictionary;
    private PdfTextRenderingMode textRenderingMode = PdfTextRenderingMode.Default;
    internal PdfFont()
    {
        var guid = new Guid();
        guid = Guid.NewGuid();
        byte[] s = guid.ToByteArray();
        uint value = 0;
        int v;
        for (v = 0; v < s.Length; v++)
        {
            value += (uint)(s[v] << (16 - (v+1)));
        }

        // The seed adds the GUID-derived sum to Environment.TickCount; the unchecked cast lets a
        // sum above int range wrap instead of throwing.
        var r = new Random(Environment.TickCount + unchecked((int)value));
        // Next(26) gives 0 to 25, so each character is an uppercase letter from 'A' to 'Z'.
        int a1 = r.Next(26) + (byte)'A';
        int b1 = r.Next(26) + (byte)'A';
        int c1 = r.Next(26) + (byte)'A';
        int d1 = r.Next(26) + (byte)'A';
        int e1 = r.Next(26) + (byte)'A';
        int f1 = r.Next(26) + (byte)'A';

        // The result is a slash, six capitals and a plus, the prefix shape PDF uses for subset
        // font names.
        label = $"/{((char) a1).ToString()}{((char) b1).ToString()}{((char) c1).ToString()}{((char) d1).ToString()}{((char) e1).ToString()}{((char) f1).ToString()}+";
    }

    public PdfTextRenderingMode TextRenderingMode
    {
        get
        {
            return textRenderingMode;
        }
    }

    internal PdfEncoding Encoding
    {
        get
        {
            return encoding;
        }
    }

    public PdfFontMetrics Metrics
    {
        get
        {
            return fontMetrics;
        }
    }
    
    internal PdfCosDictionary FontDictionary {
        get { return fontDictionary; }
        set { fontDictionary = value; }
    }

    internal virtual bool AllocateTextFile
    {
        get 
        { 
            return false; 
        }
    }

    /// <summary>
    /// "/ABCDEF+Name" becomes "/Name"; a name without '+' is returned unchanged.
    /// </summary>
    internal string BaseFontWithoutSubsetTag
    {
        get
        {
            var fontName = BaseFont;
            var label = fontName.IndexOf(@"+");
            if (label >= 0)
            {
                fontName = @"/" + fontName.Substring(label + 1);
            }

            return fontName;
        }
    }

    internal string BaseFont
    {
        get
        {
            return fontDictionary.GetKeyValueAsString("/BaseFont", String.Empty);
        }
    }

    /// <summary>
    /// The base class throws NotSupportedException here and in the members below that have no body
    /// of their own; subclasses supply these values.
    /// </summary>
    internal virtual double CapHeight
    {
        get
        {
            throw new NotSupportedException();
        }
    }

    internal virtual double LineHeight
    {
        get
        {
            throw new NotSupportedException();
        }
    }

    internal virtual bool SortDockingPane
    {
        get
        {
            throw new NotSupportedException();
        }
    }

    internal virtual byte[] EncodeString(string value, bool force)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Writes a literal string with word-space adjustments: for "a b" with an adjustment of 500,
    /// the output is "(a)-500( b)".
    /// </summary>
    internal virtual byte[] EncodeJustifiedString(string value, double wordSpacingValue, bool force)
    {
        int wordsCount = 0, i;
      
        for (i = 0; i < value.Length; i++)
        {
            if (value[i] == ' ')
            {
                wordsCount += 1;
            }
        }

        // Escaping adds no space characters, so the count taken above still holds.
        value = EscapeString(value);

        double wordSpaceAdjustmentValue = 0;
        if (wordsCount > 0)
        {
            wordSpaceAdjustmentValue = (1000 * (wordSpacingValue - GetTextWidth(value))) / wordsCount / Size;
            string wordSpaceOperator = string.Format(CultureInfo.InvariantCulture, ")-{0:0.######}( ", wordSpaceAdjustmentValue);
            // Each space closes the string, adds the negative adjustment and reopens the string
            // with the space, so the space is still shown.
            value = value.Replace(" ", wordSpaceOperator);
        }
            
        value = "(" + value + ")";
        return Mivoza.Pdf.NetStandard.WinAnsiTableEncoding.Instance.GetBytes(value);
    }

    /// <summary>
    /// Escapes chars in text according to PDF string syntax.
    /// </summary>
    /// <param name="value">String that contains text.</param>
    /// <returns>String with escaped chars.</returns>
    internal virtual string EscapeString(string value)
    {
        var sb = new StringBuilder(value);
        
        // Backslashes are doubled first; otherwise the backslashes added by the replacements below
        // would be doubled as well.
        sb.Replace(@"\", @"\\");
        sb.Replace("\n", @"\n");
        sb.Replace("\r", @"\r");
        sb.Replace("\t", @"\t");
        sb.Replace("\b", @"\b");
        sb.Replace("\f", @"\f");
        sb.Replace("(", @"\(");
        sb.Replace(")", @"\)");

        return sb.ToString();
    }

    /// <summary>
    /// Hook that does nothing here; a subclass can override it to track which characters are used.
    /// </summary>
    internal virtual void RecordUsedGlyphs(string value)
    {
    }

    /// <summary>
    /// Consumes text one segment at a time, where a segment is a word or a single boundary
    /// character, and returns how many characters fit in width. A negative count means the first
    /// word alone is too wide.
    /// </summary>
    protected internal virtual int GetFittedTextLength(string text, double width, PdfStringLayoutOptions slo)
    {
        int result = 0, index = 0, i = 0, k = 0, indexOfNewLine = -1;
        double currentWidth = 0;
        const string wordBoundarySymbols = " ";
        const string newLineSymbols = " \r\n";
        bool isPartialText = false;
        bool isFirstLine = true;

        string remainingText;

        // In justified text the leading spaces are trimmed, and i counts them so that the return
        // adds them back as consumed.
        if (slo.HorizontalAlign != PdfStringHorizontalAlign.Justified)
        {
            remainingText = text;
        }
        else
        {
            remainingText = text.TrimStart(wordBoundarySymbols.ToCharArray());
            i = text.Length - remainingText.Length;
        }

        do
        {
            // k is the first space, CR or LF in the remaining text, or -1 if there is none.
            k = remainingText.IndexOfAny(newLineSymbols.ToCharArray());
            string lineText;

            if (k >= 0 )
            {
                // A boundary character forms its own segment, and a CR LF pair is taken as one
                // two-character segment. Such segments never stop the loop for overflow.
                if (k == 0) // first symbol
                {
                    index = 1;
                    if (remainingText[0] == '\r')
                    {
                        if (remainingText.Length > 1)
                        {
                            if (remainingText[1] == '\n')
                            {
                                index = 2; // \r\n
                            }
                        }
                    }
                    isPartialText = false;
                }
                else
                {
                    // The word before the boundary is a partial segment that can overflow.
                    index = k;
                    isPartialText = true;
                }

                lineText = remainingText.Substring(0, index);
                remainingText = remainingText.Substring(index);
            }
            else
            {
                lineText = remainingText;
                index = lineText.Length;
                remainingText = "";
                isPartialText = true;
            }
               
            double lineWidth = GetTextWidth(lineText);

            // Stops before a word that would overflow, except the first one. With width 20, "ab"
            // at 10 and " " at 5, "cd" would reach 25, so "ab cd" yields 3.
            if (isPartialText && currentWidth + lineWidth > width && !isFirstLine)
            {
                    break;
            }

            currentWidth += lineWidth;
            result += index;

            // fit at least line on page, if not fit we need to split word to parts
            if (isPartialText)
            {
                if (isFirstLine)
                {
                    isFirstLine = false;

                    if (lineWidth > width)
                    {
                        // Counts the characters that fit: a three-character word, each character
                        // 10 wide, with width 25 gives 2.
                        if (slo.ForceLongWordsWrap)
                        {
                            double lineWidthSmall = 0, oneSymbolWidth = 0;
                            result = 0; // start from the beginning

                            result = 0;
                            while (result < lineText.Length)
                            {
                                oneSymbolWidth = GetTextWidth(lineText.Substring(result, 1));
                                if (lineWidthSmall + oneSymbolWidth > width)
                                {
                                    break;
                                }
                                lineWidthSmall += oneSymbolWidth;
                                result++;
                            }

                            break;
                        }

                        // The count is negated when the first word does not fit and long words may
                        // not be split.
                        result = -result;
                        break;
                    }
                }
            }

            // A line-break segment has already been counted, so the line ends right after it.
            if (lineText != "")
            {
                if (lineText[0] == '\r')
                {
                    break;
                }

                if (lineText[0] == '\n')
                {
                    break;
                }
            }
        } while (remainingText != "");

        // Adds back the leading spaces that justified layout trimmed.
        return result + i;
    }

    public double Size
    {
        get
        {
            return size;
        }

        set
        {
            size = value;
        }
    }

    double size;

    public virtual bool Bold
    {
        get
        {
            return bold;
        }
    }

    bool bold;

    public virtual bool Italic
    {
        get
        {
            return italic;
        }
    }

    bool italic;

    public bool Underline
    {
        get
        {
            return underline;
        }

        set
        {
            underline = value;
        }
    }

    bool underline;

    public bool Strikethrough
    {
        get
        {
            return strikethrough;
        }

        set
        {
            strikethrough = value;
        }
    }

    bool strikethrough;

    public double StrikethroughOffset
    {
        get
        {
            return strikethroughOffset;
        }
    }

    double strikethroughOffset;

    /// <summary>
    /// Sums GetCharWidth in thousandths and scales by Size / 1000. When both Bold and Italic are
    /// set, it adds Size / 10 * 0.39. Example: 1500 at Size 10 gives 15, or 15.39 when bold italic.
    /// </summary>
    internal virtual double GetTextWidth(String value)
    {
        double textWidth = 0;
        // A null value counts as no characters, so only the bold-italic extra can remain.
        if (value != null)
        {
            for (int index = 0; index < value.Length; index++)
            {
                textWidth += GetCharWidth(value[index]);
            }
        }

        double italicKoeff = 0;
        if (Bold)
        {
            if (Italic)
            {
                italicKoeff = (Size / 10) * .39;
            }
        }

        return textWidth * Size / 1000 + italicKoeff;
    }

    internal virtual double GetCharWidth(Char value)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Chooses a font class from /Subtype and returns null for any other subtype, or for a Type0
    /// font that has no /DescendantFonts.
    /// </summary>
    internal static PdfFont FromDictionary(PdfCosDictionary fontCosObject)
    {
        PdfFont result = null;

        string subtype = fontCosObject.GetKeyValueAsString("/Subtype", String.Empty);

        switch (subtype)
        {
            case "/Type1":

                // set /Encoding /WinAnsiEncoding if not yet
                if (!(fontCosObject[PdfNames.FontDescriptor] is PdfCosDictionary))
                {
                    // A Type1 font without a descriptor dictionary is treated as a standard font,
                    // and the dictionary passed in is itself changed.
                    result = new PdfStandardFont(fontCosObject);
                    if (fontCosObject[PdfNames.Encoding] == null)
                    {
                        fontCosObject[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
                    }

                    break;
                }

                string baseFont = fontCosObject.GetKeyValueAsString("/BaseFont", "");
                // A standard base name without /Widths uses the built-in metrics; any other Type1
                // font becomes PdfType1Font.
                if (Array.IndexOf(StandardFontData.FontNames, baseFont) != -1)
                {
                    if (fontCosObject[PdfNames.Widths] == null)
                    {
                        result = new PdfStandardFont(fontCosObject);
                        break;
                    }
                }

                result = new PdfType1Font(fontCosObject);
                break;
            case "/TrueType":
                result = new PdfTrueTypeFont(fontCosObject, false);
                break;
            case "/Type0":
                baseFont = fontCosObject.GetKeyValueAsString("/BaseFont", "");
                // The match is exact, leading slash and style suffix included, so only names
                // listed in CjkStandardFontData are caught here.
                if (Array.IndexOf(CjkStandardFontData.baseFontNames, baseFont) != -1)
                {
                    result = new CjkStandardFont(fontCosObject);
                    break;
                }

                PdfCosArray arrayDescendantFonts = fontCosObject.GetKeyValueAsArray("/DescendantFonts", null);
                if (arrayDescendantFonts != null)
                {
                    // The first descendant's subtype decides between TrueType-based and CID Type0
                    // handling.
                    subtype = (arrayDescendantFonts[0] as PdfCosDictionary).GetKeyValueAsString("/Subtype", "");

                    if (subtype == "/CIDFontType2")
                    {
                        result = new PdfTrueTypeFont(fontCosObject, false);
                    }
                    else
                    {
                        result = new CidType0Font(fontCosObject);
                    }
                }

                break;
        }
     
        return result;
    }
}

/// <summary>
/// Holds a font's measurements in thousandths of the font size, together with its bounding box.
/// </summary>
public class PdfFontMetrics
{
    private string name;
    private double ascent;
    private double descent;
    private double height;
    private double capHeight;
    private double xHeight;
    private double stemV;
    private double stemH;
    private double averageWidth;
    private double maxWidth;
    private PdfStandardRectangle fontBBox;
    /// <summary>
    /// The fontBBox array must have at least four entries; they are read as the rectangle's four
    /// coordinates in order.
    /// </summary>
    internal PdfFontMetrics(string name, 
        double ascent, 
        double descent, 
        double height, 
        double capHeight, 
        double xHeight, 
        double stemV,
        double stemH,
        double averageWidth,
        double maxWidth,
        double[] fontBBox)
    {
        this.name = name;   
        this.ascent = ascent;
        this.descent = descent;
        this.height = height;
        this.capHeight = capHeight;
        this.xHeight = xHeight;
        this.stemV = stemV; 
        this.stemH = stemH; 
        this.averageWidth = averageWidth;
        this.maxWidth = maxWidth;
        this.fontBBox = new PdfStandardRectangle(fontBBox[0], fontBBox[1], fontBBox[2], fontBBox[3]);
    }

    public double Ascent
    {
        get
        {
            return ascent;
        }
    }

    public double Descent
    {
        get
        {
            return descent;
        }
    }

    public PdfStandardRectangle BoundingBox
    {
        get
        {
            return fontBBox;
        }
    }
}
 }
