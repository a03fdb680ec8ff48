/*
 * Builds the normal appearance of a combo box widget from the owning field's current selection.
 * CreateAppearance swaps width and height for quarter-turn rotations, attaches the unrotate
 * matrix, and fills the background and border. It then clips to the inside of the border. Only
 * when a font is set and an item is selected does it also update /DR and /DA on the widget, pick a
 * font able to encode the item text, and write one text line into the stream.
 */
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Defines information for combo box.
    /// </summary>
    public class PdfComboBoxWidget : PdfFieldWidget
    {
        // combo box widget is child only on combo box.
        internal PdfComboBoxWidget(PdfCosDictionary dictionary) : base(dictionary)
        { 
        }

        /// <summary>
        /// This is null when the owning field is not a combo box field.
        /// </summary>
        internal PdfComboBoxField ComboBoxField
        {
            get { return this.Field as PdfComboBoxField; }
        }

        internal override void CreateAppearance()
        {
            // set widget appearance
            if (!Rectangle.IsEmpty)
            {
                PdfStandardRectangle bounds = this.Rectangle;
                int rotation = this.Rotation;
                double width = bounds.Width;
                double height = bounds.Height;

                // check rotation.
                if ((rotation == 90) || (rotation == 270) || (rotation == -90) || (rotation == -270))
                {
                    // For 90 or 270 degree rotations the box is built unrotated. Example: a 100x20
                    // rectangle becomes a 20x100 appearance.
                    double temp = width;
                    width = height;
                    height = temp;
                }

                NormalAppearance = new PdfAnnotationAppearance(width, height);
                NormalAppearance.Graphics.Reset();

                PdfCosArray matrix = GetUnrotateMatrix();
                appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;

                // The clip rectangle excludes the border offsets. Example: width 100 with bb
                // {1,1,1,1} clips a 98-unit-wide area starting at x=1.
                FillAppearanceStream(appearance);
                double[] bb = DrawBorder(appearance, false);

                // set clipping path
                GraphicsHelper.DrawRectangle(appearance.Graphics.ContentStream.InternalStream, bb[0], bb[1], width - bb[0] - bb[2], height - bb[1] - bb[3], 0);
                GraphicsHelper.ClipNonZero(appearance.Graphics.ContentStream.InternalStream);

                // draw the selected item only when a font and a selection are set.
                if ((this.Font != null) && (ComboBoxField.SelectedIndex != -1))
                {
                    // The widget's /DR is created when missing.
                    PdfCosDictionary dr = AnnotationDictionary[PdfNames.DR] as PdfCosDictionary;
                    if (dr == null)
                    {
                        dr = new PdfCosDictionary();
                        AnnotationDictionary[PdfNames.DR] = dr;
                    }

                    // set new Font
                    PdfCosDictionary font = new PdfCosDictionary();
                    // A fresh font dictionary replaces any existing /DR /Font entry, so it holds
                    // only this font, keyed by its base name without the subset tag.
                    dr[PdfNames.Font] = font;
                    font[Font.BaseFontWithoutSubsetTag] = Font.FontDictionary;

                    // gets widget default appearance string.
                    string defaultCommand = BuildDefaultAppearance(Font, this.TextColor);

                    // set widget dictionary value.
                    AnnotationDictionary[PdfNames.DA] = new PdfCosString(defaultCommand);

                    // text of the selected item.
                    string selectedText = ComboBoxField.SelectedItem.Name;
                    // An explicit appearance font takes precedence. Otherwise the widget font is
                    // used, with a possible switch to a substitute below.
                    PdfFont appearanceAppearanceFont = this.appearanceFont;
                    if (appearanceAppearanceFont == null)
                    {
                        appearanceAppearanceFont = this.Font;

                        PdfTrueTypeFont trueTypeFont = appearanceAppearanceFont as PdfTrueTypeFont;
                        if (trueTypeFont != null)
                        {
                            bool characterNotInWinAnsiEncoding = false;
                            for (int i = 0; i < selectedText.Length; i++)
                            {
                                // A character code above 255 is treated as outside WinAnsi and
                                // forces the substitute font.
                                if (selectedText[i] > 255)
                                {
                                    characterNotInWinAnsiEncoding = true;
                                    break;
                                }
                            }

                            // The substitute is also used when the font cannot encode the string;
                            // GetFallbackFont is called first, then RecordUsedGlyphs with the item text.
                            if (characterNotInWinAnsiEncoding || (false == trueTypeFont.Encoding.CanEncode(selectedText)))
                            {
                                // The substitute records the glyphs of the item text. When the
                                // widget font is used without switching, no glyphs are recorded
                                // here.
                                appearanceAppearanceFont = trueTypeFont.GetFallbackFont();
                                appearanceAppearanceFont.RecordUsedGlyphs(selectedText);
                            }
                        }
                    }
                    else
                    {
                        appearanceAppearanceFont.RecordUsedGlyphs(selectedText);
                    }

                    // set resource.
                    PdfCosDictionary resource = appearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                    // An existing /Resources and /Font dictionary are reused and only this font's
                    // entry is added, while /ProcSet is replaced on every call.
                    if (resource == null)
                    {
                        resource = new PdfCosDictionary();
                        appearance.ContentStreamContainer[PdfNames.Resources] = resource;
                    }

                    // set new Font
                    PdfCosDictionary df = resource[PdfNames.Font] as PdfCosDictionary;
                    if (df == null)
                    {
                        df = new PdfCosDictionary();
                        resource[PdfNames.Font] = df;
                    }

                    df[appearanceAppearanceFont.BaseFontWithoutSubsetTag] = appearanceAppearanceFont.FontDictionary;
                    PdfCosArray procSet = new PdfCosArray();
                    procSet.Add(PdfNames.PDF);
                    procSet.Add(PdfNames.Text);
                    procSet.Add(PdfNames.ImageC);
                    procSet.Add(PdfNames.ImageB);
                    procSet.Add(PdfNames.ImageI);
                    resource[PdfNames.ProcSet] = procSet;

                    // begin bound.
                    TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "/Tx BMC\nBT\n");

                    // set text setting.
                    string command = BuildDefaultAppearance(appearanceAppearanceFont, this.TextColor);
                    // A size of 0 is temporarily set to 10 to build the text operators, then
                    // restored. The stream draws at 10 while the font object and the earlier /DA
                    // keep 0.
                    if (appearanceAppearanceFont.Size == 0)
                    {
                        appearanceAppearanceFont.Size = 10;
                        command = BuildDefaultAppearance(appearanceAppearanceFont, this.TextColor);
                        appearanceAppearanceFont.Size = 0;
                    }

                    TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, command);

                    // end line.
                    TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "\n");

                    // calculate text coordinate.
                    double sx = height - appearanceAppearanceFont.CapHeight;
                    // Centers vertically. Example: height 20 and cap height 7 give 6.5. A cap
                    // height above the height would go negative and is replaced by 1.
                    sx = (sx / 2d);
                    if (sx < 0)
                    {
                        sx = 1;
                    }

                    // Horizontal offset is twice the left border offset, but at least 2. Example:
                    // bb[0]=1.5 gives 3, and bb[0]=0.5 gives 2.
                    double sy = System.Math.Max(bb[0] * 2, 2);

                    // move to drawing location
                    TokenWriter.WriteNumbers(appearance.Graphics.ContentStream.InternalStream, new double[] { sy, sx });
                    // Td takes sy as the horizontal and sx as the vertical offset, in the order
                    // written above.
                    TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "Td\n");

                    // draw text.
                    byte[] textBytes = appearanceAppearanceFont.EncodeString(selectedText, false);
                    // The encoded bytes go straight into the stream and become the operand of the
                    // Tj that follows.
                    appearance.Graphics.ContentStream.InternalStream.Write(textBytes, 0, textBytes.Length);
                    TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, " Tj\n");

                    // end text
                    TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "ET\nEMC\n");
                }

                // compress appearance stream.
                appearance.Graphics.CompressAndClose();
            }
        }
    }
}
