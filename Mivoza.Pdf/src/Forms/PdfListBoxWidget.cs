/*
 * Builds the normal appearance stream for a list box widget, reading items and selection from the
 * owning list box field. It sizes the appearance to the widget rectangle, paints background and
 * border, and clips to the inner area. When a font is set, it also writes the DA string and font
 * resources and chooses a window of items that fits the box while keeping the selected item
 * visible. It then highlights the selected items with blue rectangles and writes the item names
 * line by line inside a /Tx marked-content section.
 */
using System;
using System.Linq;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents a widget of a PDF ListBox field.
    /// </summary>
    public class PdfListBoxWidget : PdfFieldWidget
    {
        internal PdfListBoxWidget(PdfCosDictionary dictionary)
            : base(dictionary)
        {
        }

        internal PdfListBoxField ListBoxField
        {
            // Null when the widget's field is not a list box field; CreateAppearance uses it
            // without a check once a font is present.
            get { return Field as PdfListBoxField; }
        }


        /// <summary>
        /// Builds the normal appearance of the current widget.
        /// </summary>
        internal override void CreateAppearance()
        {
            // An empty rectangle produces no appearance at all.
            if (Rectangle.IsEmpty)
            {
                return;
            }
            PdfStandardRectangle rect = Rectangle;

            int rotation = Rotation;

            double x = rect.Width;
            double y = rect.Height;

            // For quarter-turn rotations the width and height are swapped, so the appearance is
            // drawn unrotated and GetUnrotateMatrix maps it back.
            switch (rotation)
            {
                case 90:
                case 270:
                case -90:
                case -270:

                    double t = x;
                    x = y;
                    y = t;
                    break;
            }

            NormalAppearance = new PdfAnnotationAppearance(x, y);
            NormalAppearance.Graphics.Reset();

            PdfCosArray matrix = GetUnrotateMatrix();

            appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;

            FillAppearanceStream(appearance);

            // The four returned margins inset the clip rectangle: the first two give its origin,
            // and the width and height lose margins[0]+margins[2] and margins[1]+margins[3].
            double[] margins = DrawBorder(appearance, false);

            GraphicsHelper.DrawRectangle(appearance.Graphics.ContentStream.InternalStream,
                margins[0], margins[1], x - margins[0] - margins[2], y - margins[1] - margins[3], 0.0);
            GraphicsHelper.ClipNonZero(appearance.Graphics.ContentStream.InternalStream);

            // Without a font, only the background and border are drawn.
            if (Font == null)
            {
                appearance.Graphics.CompressAndClose();
                return;
            }

            // For compabilities: always built DA field content.
            PdfCosDictionary defaultResource = AnnotationDictionary[PdfNames.DR] as PdfCosDictionary;
            if (defaultResource == null)
            {
                defaultResource = new PdfCosDictionary();
                AnnotationDictionary[PdfNames.DR] = defaultResource;
            }

            // A new Font sub-dictionary replaces any existing one in DR and holds only this font,
            // keyed by its base name without the subset tag.
            PdfCosDictionary defaultFont = new PdfCosDictionary();
            defaultResource[PdfNames.Font] = defaultFont;
            defaultFont[Font.BaseFontWithoutSubsetTag] = Font.FontDictionary;

            string defaultAppearance = BuildDefaultAppearance(Font, TextColor);
            AnnotationDictionary[PdfNames.DA] = new PdfCosString(defaultAppearance);

            PdfCosDictionary appearanceResources = appearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            if (appearanceResources == null)
            {
                appearanceResources = new PdfCosDictionary();
                appearance.ContentStreamContainer[PdfNames.Resources] = appearanceResources;
            }

            // The same font is also registered in the appearance stream's own resources, so the
            // text operators below can refer to it.
            PdfCosDictionary resourceFont = appearanceResources[PdfNames.Font] as PdfCosDictionary;
            if (resourceFont == null)
            {
                resourceFont = new PdfCosDictionary();
                appearanceResources[PdfNames.Font] = resourceFont;
            }

            resourceFont[Font.BaseFontWithoutSubsetTag] = Font.FontDictionary;

            PdfCosArray procset = new PdfCosArray();
            procset.Add(PdfNames.PDF);
            procset.Add(PdfNames.Text);
            procset.Add(PdfNames.ImageC);
            procset.Add(PdfNames.ImageB);
            procset.Add(PdfNames.ImageI);
            appearanceResources[PdfNames.ProcSet] = procset;

            // Row height is 1.2 times the font size; for a 10-point font that gives 12.
            var lineSpacing = 1.2f;
            var cellHeight = Font.Size * lineSpacing;

            // The first baseline sits one font size below the inset top edge. If the box is
            // shorter than that, the baseline is forced to 1.
            var fontYPos = y - margins[3] - Font.Size;

            if (fontYPos < 0)
            {
                fontYPos = 1;
            }

            // Example: height 100 with top and bottom margins of 1 and a 12-point row gives 98 /
            // 12 = 8 visible rows. With 20 items and SelectedIndex 10, rows 3 to 10 are shown;
            // with SelectedIndex 5, rows 0 to 7.
            var showingCount = (int)((y - margins[1] - margins[3]) / cellHeight);
            int firstShown = 0, lastShown = ListBoxField.Items.Count - 1;
            if (showingCount < ListBoxField.Items.Count)
            {
                if (ListBoxField.SelectedIndex != -1)
                {
                    if (ListBoxField.SelectedIndex >= showingCount)
                    {
                        lastShown = ListBoxField.SelectedIndex;
                        firstShown = lastShown - showingCount + 1;
                    }
                    else
                    {
                        lastShown = showingCount - 1;
                    }
                }
                else
                {
                    lastShown = showingCount - 1;
                }
            }

            TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "/Tx BMC\n");

            //highlight the selected items
            int[] selectedItems = ListBoxField.SelectedIndexes;
            // When no multi-selection array exists, the single SelectedIndex, if set, is
            // highlighted instead.
            if (selectedItems == null)
            {
                if (ListBoxField.SelectedIndex != -1)
                {
                    selectedItems = new int[] { ListBoxField.SelectedIndex };
                }
            }

            if (selectedItems != null)
            {
                for (int loop = 0; loop < selectedItems.Length; ++loop)
                {
                    // Positions are relative to the first shown row. Example: height 100, top
                    // margin 1, row 12, index 0 gives 100 - 2 - 12 = 86.
                    int itemIndex = selectedItems[loop] - firstShown;
                    double itemPos = y - margins[3] * 2.0f - cellHeight - itemIndex * cellHeight;

                    PdfBrush resBrush1 = new PdfBrush(new PdfRgbColor(0x00, 0x00, 0xe0));
                    appearance.Graphics.DrawRectangle(resBrush1, 0, itemPos, x, cellHeight);
                }
            }

            TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "BT\n");

            string fontStyle = BuildDefaultAppearance(Font, TextColor);

            TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, fontStyle);
            TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "\n");

            //Item printing begin here
            double ypos = fontYPos;
            // The first line starts at twice the left margin, but never less than 2 points in.
            double xpos = Math.Max(margins[0] * 2, 2.0);

            for (int loop = firstShown; loop <= lastShown; ++loop)
            {
                TokenWriter.WriteNumbers(appearance.Graphics.ContentStream.InternalStream, new double[] { xpos, ypos });
                TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "Td\n");

                byte[] output = Font.EncodeString(ListBoxField.Items[loop].Name, false);

                appearance.Graphics.ContentStream.InternalStream.Write(output, 0, output.Length);

                TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, " Tj\n");

                // Td moves relative to the start of the previous line, so later lines only step
                // down by one row height with no horizontal shift.
                xpos = 0.0;
                ypos = -Font.Size * lineSpacing;
            }

            TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "ET\n");
            TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "EMC\n");
            appearance.Graphics.CompressAndClose();
        }
    }
}
