/*
 * Builds the normal appearance stream of a text box widget. After sizing the box for rotation, it
 * fills the background, draws the border, clips to the area inside it and draws comb dividers when
 * required. It then registers a font in the widget's /DR and /DA entries and in the appearance
 * resources. The text is written inside a /Tx marked-content block, laid out as wrapped lines, a
 * single vertically centred line or one character per comb cell, with the font auto-sized when the
 * field's font size is 0. The stream is compressed and closed whenever an appearance was created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;
using NCas = Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{                                                                                                    
    /// <summary>                                                                                    
    /// Represents textbox form field widget.                                                        
    /// </summary>
    public class PdfTextBoxWidget : PdfFieldWidget
    {
        internal PdfTextBoxWidget(PdfCosDictionary cosDictionary)
            : base(cosDictionary)
        {
        }

        internal PdfTextBoxField PdfTextBoxFieldTemplate
        {
            get { return Field as PdfTextBoxField; }
        }

        public PdfStringHorizontalAlign Align
        {
            get
            {
                // /Q is looked up on the widget first and then up the /Parent chain until a value
                // is found; with none anywhere, Left is used. The integer is cast to the enum
                // unchanged, so a parent /Q of 1 with none on the widget gives value 1.
                PdfCosDictionary masterField = AnnotationDictionary[PdfNames.Parent] as PdfCosDictionary;
                int align = AnnotationDictionary.GetKeyValueAsInt(PdfNames.Q, -1);
                while (align == -1 && masterField != null)
                {
                    align = masterField.GetKeyValueAsInt(PdfNames.Q, -1);
                    masterField = masterField[PdfNames.Parent] as PdfCosDictionary;
                }

                if (align == -1)
                {
                    align = (int)PdfStringHorizontalAlign.Left;
                }

                return (PdfStringHorizontalAlign)align;
            }
        }

        /// <summary>                                                                                                                                         
        /// Builds the normal appearance of the widget.
        /// </summary>
        internal override void CreateAppearance()
        {
            // An empty rectangle leaves any existing appearance untouched.
            if (Rectangle.IsEmpty)
            {
                return;
            }

            PdfStandardRectangle pdfRectangle = Rectangle;
            int rotation = Rotation;
            double width = pdfRectangle.Width;
            double height = pdfRectangle.Height;

            // Quarter turns swap width and height so layout happens in the upright box; the
            // unrotate matrix below maps it back.
            switch (rotation)
            {
                case 90:
                case 270:
                case -90:
                case -270:
                    double tmp = width;
                    width = height;
                    height = tmp;
                    break;

            }

            NormalAppearance = new PdfAnnotationAppearance(width, height);
            NormalAppearance.Graphics.Reset();
            PdfCosArray matrix = GetUnrotateMatrix();
            appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;            
            
            #region draw border, background


            FillAppearanceStream(appearance);

            // rect holds the border insets, read below as left [0], bottom [1], right [2] and top
            // [3], and the clip keeps text inside them. Example: a 100 by 20 box with insets of 1
            // clips to 98 by 18 at (1, 1).
            double[] rect = DrawBorder(appearance, false);

            NCas.GraphicsHelper.DrawRectangle(appearance.Graphics.ContentStream.InternalStream, rect[0], rect[1], width - rect[0] - rect[2], height - rect[1] - rect[3], 0);
            NCas.GraphicsHelper.ClipNonZero(appearance.Graphics.ContentStream.InternalStream);
            #endregion

            #region border comb
            double combWidth = 0;
            if (PdfTextBoxFieldTemplate.Comb)
            {
                // Each comb cell is the box width divided by MaxLength: 100 points and MaxLength 5
                // give 20-point cells. Dividers at 20, 40, 60 and 80 are drawn only when an /XFld
                // entry is present and the left inset is positive.
                combWidth = width / PdfTextBoxFieldTemplate.MaxLength;
                if (PdfTextBoxFieldTemplate.CosDictionary["/XFld"] != null)
                {
                    if (rect[0] > 0)
                    {
                        PdfPen borderpen = new PdfPen(BorderColor, 1);
                        for ( int x = 1; x < PdfTextBoxFieldTemplate.MaxLength; x++)
                        {
                            appearance.Graphics.DrawLine(borderpen, x * combWidth, 0, x * combWidth, height);
                        }
                    }
                }
            }
            #endregion

            #region writing text
            // Without a font, only the background and border are kept.
            if (Font == null)
            {
                appearance.Graphics.CompressAndClose();
                return;
            }

            // create DR directry if not exists.
            PdfCosDictionary drDictionary = AnnotationDictionary[PdfNames.DR] as PdfCosDictionary;
            if (drDictionary == null)
            {
                drDictionary = new PdfCosDictionary();
                AnnotationDictionary[PdfNames.DR] = drDictionary;
            }

            // create DR/Font directry.
            PdfCosDictionary fontDictionary = new PdfCosDictionary();
            // Any existing /DR font dictionary is replaced by a new one holding only the field
            // font.
            drDictionary[PdfNames.Font] = fontDictionary;

            //  Font/AbbreviatedName.
            fontDictionary[Font.BaseFontWithoutSubsetTag] = Font.FontDictionary;

            //  create DA text.
            String da = BuildDefaultAppearance(Font, TextColor);
            // /DA is built from the field font, not from a fallback chosen below.
            AnnotationDictionary[PdfNames.DA] = new PdfCosString(da);

            String contentText = PdfTextBoxFieldTemplate.Text ?? "";

            // set passed font.
            PdfFont font;
            PdfTrueTypeFont trueTypeFont;

            bool requireFontReplace;

            // An appearance font takes priority and records the text's glyphs; otherwise the field
            // font is used unless it is TrueType and cannot carry the text.
            font = appearanceFont;
            if (font == null)
            {
                font = Font;

                // it is possible that a true type font may not have an encoding, so do two checks
                trueTypeFont = font as PdfTrueTypeFont;
                if (trueTypeFont != null)
                {
                    requireFontReplace = false;
                    for (int i = 0; i < contentText.Length; i++)
                    {
                        // Any character above 255 cannot be held in a single-byte encoding, so the
                        // TrueType font is replaced by the one GetFallbackFont returns and loaded
                        // with the text.
                        if (contentText[i] > 255)
                        {
                            requireFontReplace = true;
                            break;
                        }
                    }
                    // Even when no character is above 255, the font's encoding may lack one of
                    // them, which also triggers the fallback.
                    if (requireFontReplace || !trueTypeFont.Encoding.CanEncode(contentText))
                    {
                        font = trueTypeFont.GetFallbackFont();
                        font.RecordUsedGlyphs(contentText);
                    }
                }
            }
            else
            {
                font.RecordUsedGlyphs(contentText);
            }

            //  create resource dictionary if not exists.
            PdfCosDictionary resourceDictionary = appearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            if (resourceDictionary == null)
            {
                resourceDictionary = new PdfCosDictionary();
                appearance.ContentStreamContainer[PdfNames.Resources] = resourceDictionary;
            }

            PdfCosDictionary appearanceFd = resourceDictionary[PdfNames.Font] as PdfCosDictionary;
            if (appearanceFd == null)
            {
                appearanceFd = new PdfCosDictionary();
                resourceDictionary[PdfNames.Font] = appearanceFd;
            }

            // The font used for drawing, which may differ from the /DR font, is registered in the
            // appearance's own resources.
            appearanceFd[font.BaseFontWithoutSubsetTag] = font.FontDictionary;

            PdfCosArray procSet = new PdfCosArray();
            procSet.Add(PdfNames.PDF);
            procSet.Add(PdfNames.Text);
            procSet.Add(PdfNames.ImageC);
            procSet.Add(PdfNames.ImageB);
            procSet.Add(PdfNames.ImageI);
            // Any existing /ProcSet is replaced with this fixed list.
            resourceDictionary[PdfNames.ProcSet] = procSet;

            {
                // /Tx BMC opens the marked-content block for variable text; ET and EMC at the end
                // close the text object and this block.
                NCas.TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "/Tx BMC\nBT\n");

                String at = BuildDefaultAppearance(font, TextColor);

                // autoSize if needed.
                bool autoSize = Font.Size == 0;
                // A field font size of 0 means auto size: start at 10 points and, for a non-empty
                // single line, scale to fit width - 4. Example: width 104 and text 50 points wide
                // at 10 points give a factor of 2, so 20 points; any result under 4 becomes 4.
                if (autoSize)
                {
                    font.Size = 10;

                    if (!PdfTextBoxFieldTemplate.Multiline)
                    {
                        if (contentText != "")
                        {
                            double contentWidth = font.GetTextWidth(contentText);
                            double newSize = ((width - 4) / contentWidth);
                            font.Size = font.Size * newSize;
                            if (font.Size < 4)
                            {
                                font.Size = 4;
                            }

                            // compute height of text.
                            double textHeight = (font.Metrics.BoundingBox.URY - font.Metrics.BoundingBox.LLY) * font.Size / 1000;
                            // If the bounding-box height still reaches the box height, the size is
                            // scaled so the text takes 80% of it. A 1200-unit box at 20 points is
                            // 24 high, so in a 20-high widget the size becomes 20 × 16 / 24 ≈
                            // 13.3.
                            if (textHeight >= height)
                            {
                                font.Size = font.Size * (0.80 * height) / textHeight;
                            }
                        }
                    }


                    // recompute at with new size.
                    at = BuildDefaultAppearance(font, TextColor);                    
                }

                NCas.TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, at);
                NCas.TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "\n");

                // XFA is detected by an /XFA entry on the form dictionary; a field with no form
                // counts as non-XFA.
                bool isXFA = (Field.Form != null) ? Field.Form.CosDictionary[PdfNames.XFA] != null : false;

                List<String> lineList = null;
                double leading = 0; //in points
                double leadingMultiplier = 1.2f;
                PdfStringLayoutOptions options;
                if (PdfTextBoxFieldTemplate.Multiline)
                {
                    // Lines wrap at width - 4, and long words are broken too. The first baseline
                    // sits 2 points plus 1.2 font sizes below the top, so height 50 at 10 points
                    // gives 36; in XFA forms it is height - 1 - CapHeight instead.
                    options = new PdfStringLayoutOptions { Width = width - 4, ForceLongWordsWrap = true };
                    lineList = NCas.TextLayout.BreakTextIntoLines(contentText, font, options);


                    if (!isXFA)
                    {
                        leading = height - 2 - font.Size * leadingMultiplier;
                    }
                    else
                    {
                        // It seems that Adobe draws text just below top
                        // edge of PDF widget area. 
                        leading = height - 1 - font.CapHeight;
                    }

                }
                else
                {

                    lineList = new List<string>();
                    lineList.Add(contentText);
                    // A single line is centred on its cap height: height 20 and CapHeight 7 give a
                    // baseline of 6.5.
                    leading = (height - font.CapHeight) / 2;

                    // Adjust the initial leading so that no text goes past the bottom of the border.
                    if (font.Metrics != null)
                    {
                        // Descent is negative in font units, so this is a positive depth: 10
                        // points and Descent -210 give 2.1. If the centred baseline would let
                        // descenders cross the bottom, the baseline is raised to that depth; if
                        // ascent plus descent exceeds the box, the height is split between them in
                        // proportion.
                        double descender = -font.Size * font.Metrics.Descent / 1000;
                        if (descender > leading)
                        {
                            leading = descender;

                            double ascender = font.Size * font.Metrics.Ascent / 1000;
                            if ((ascender + descender) > height)
                            {
                                leading = height * descender / (ascender + descender);
                            }
                        }
                    }

                }

                // A negative offset, as in a multiline box shorter than 2 plus 1.2 font sizes, is
                // replaced by 1.
                if (leading < 0)
                {
                    leading = 1;
                }

                double leftMargin = rect[0] * 2;
                double tmpContentX = 0;
                PdfStringHorizontalAlign a;

                if (!PdfTextBoxFieldTemplate.Comb)
                {
                    // Td moves relative to the previous line start, so each x operand subtracts
                    // the previous margin, and only the first line is placed from the origin.
                    // Centred margins of 30 then 40 at 10 points give Td 30 then Td 10 -12.
                    for (int i = 0; i < lineList.Count; ++i)
                    {
                        a = Align;
                        switch (a)
                        {
                            // Left and Justified use twice the left inset, at least 2; Center
                            // ignores the insets; Right keeps the right inset plus 2 points clear.
                            // Any other value keeps the previous margin, which is twice the left
                            // inset for the first line.
                            case PdfStringHorizontalAlign.Left:
                            case PdfStringHorizontalAlign.Justified:
                                leftMargin = Math.Max(rect[0] * 2, 2);
                                break;

                            case PdfStringHorizontalAlign.Center:
                                leftMargin = (width - font.GetTextWidth(lineList[i])) / 2;
                                break;

                            case PdfStringHorizontalAlign.Right:
                                leftMargin = width - (rect[2] + 2) - font.GetTextWidth(lineList[i]);
                                break;
                        }

                        NCas.TokenWriter.WriteNumbers(appearance.Graphics.ContentStream.InternalStream, new double[] { leftMargin - tmpContentX, leading });
                        NCas.TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "Td\n");

                        // Trailing CR and LF characters are removed before encoding.
                        byte[] bytesEx = font.EncodeString(lineList[i].TrimEnd(new char[] { '\r', '\n' }), false);
                        appearance.Graphics.ContentStream.InternalStream.Write(bytesEx, 0, bytesEx.Length);
                        NCas.TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, " Tj\n");

                        tmpContentX = leftMargin;
                        // Lines after the first step down by 1.2 times the font size.
                        leading = -font.Size * leadingMultiplier;
                    }
                }
                else
                {
                    // Right alignment starts at cell MaxLength minus the text length, so MaxLength
                    // 5 and "12" start at cell 3. Left and any other value start at cell 0.
                    int initposition = 0;
                    a = Align;
                    switch (a)
                    {
                        case PdfStringHorizontalAlign.Left:
                            initposition = 0;
                            break;

                        case PdfStringHorizontalAlign.Right:
                            initposition = PdfTextBoxFieldTemplate.MaxLength - contentText.Length;
                            break;
                    }

                    double lastlong = 0;

                    for (int i = 0; i < contentText.Length; i++)
                    {
                        String tmp = PdfTextBoxFieldTemplate.Text.Substring(i, 1);
                        double width0 = font.GetTextWidth(tmp);
                        // Each character is centred in its cell. Td is relative, so the previous
                        // jump is subtracted, and the vertical offset applies only once. Example:
                        // 20-point cells and a 6-point glyph give 7 for the first character, then
                        // 27 - 7 = 20 for the next.
                        double jump = (initposition + i) * combWidth + (combWidth - width0) / 2;
                        double newjump = jump - lastlong;
                        NCas.TokenWriter.WriteNumbers(appearance.Graphics.ContentStream.InternalStream, new double[] { newjump, leading });
                        NCas.TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "Td\n");

                        byte[] by = font.EncodeString(contentText.Substring(i, 1), false);
                        appearance.Graphics.ContentStream.InternalStream.Write(by, 0, by.Length);
                        NCas.TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, " Tj\n");

                        lastlong = jump;
                        leading = 0;
                    }
                }

                // Only the field font's own size is put back to 0; when another font object drew
                // the text, Font.Size was never changed.
                if (autoSize)
                {
                    // Reset font size back to auto size so it does not
                    // show up in the DA.
                    if (Font == font)
                    {
                        Font.Size = 0;
                    }
                }
            }
            #endregion
            // Closes the text object and the /Tx block opened before the layout, then compresses
            // the stream.
            NCas.TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "ET\nEMC\n");
            appearance.Graphics.CompressAndClose();
        }
    }
}
