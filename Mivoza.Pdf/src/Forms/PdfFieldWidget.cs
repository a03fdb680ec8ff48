/*
 * Field widget annotation that reads its look from the annotation dictionary each time a property
 * is asked. It parses /MK colors and rotation, the /BS width, the Hidden, NoView and Print flags,
 * and the default appearance string for text color and font. LoadAppearance resolves the Tf font
 * from the default appearance, and LoadActions adds the /Fo and /Bl additional actions to the base
 * actions. BuildDefaultAppearance, FillAppearanceStream and DrawBorder are building blocks for
 * writing appearances: the background fill comes first, then a border stroke whose returned insets
 * give the room the border takes. Flatten detaches the widget from its field after the base class
 * draws it onto the page.
 */
using System;
using System.Globalization;

using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents acroform field widget annotation.
    /// </summary>
    public class PdfFieldWidget : PdfAnnotation
    {

        #region Private fields.

        /// <summary>
        /// Owning field. The field collection clears it before moving the widget to another field
        /// of the same name.
        /// </summary>
        private PdfField field;
		/// <summary>
		/// Receive-focus action from /AA /Fo, set by LoadActions.
		/// </summary>
		private PdfAction additionalAction;
        /// <summary>
        /// Lose-focus action from /AA /Bl, set by LoadActions.
        /// </summary>
        private PdfAction withFieldAdditionalAction;
        /// <summary>
        /// Font named by the default appearance, set by LoadAppearance; null when no font is found.
        /// </summary>
        private PdfFont font;
        protected PdfFont appearanceFont;

        #endregion Private fields.

        internal PdfFieldWidget(PdfCosDictionary widgetDictionary) : base(widgetDictionary)
        {
            // Marks the annotation as a Widget, then reads its actions from the given dictionary.
            this.annotationType = PdfAnnotationType.Widget;
            LoadActions();
        }

        #region Public properties.
        /// <summary>
        /// Gets a field to which the widget belongs to.
        /// </summary>
        public PdfField Field
        {
            get
            {
                return this.field;
            }

            internal set
            {
                this.field = value;
            }
        }

        /// <summary>
        /// Gets the border color.
        /// Returns null if no border color is specified.
        /// </summary>
        public PdfColor BorderColor
        {
            get
            {
                PdfColor borderColor = null;
                PdfCosDictionary appearanceCharacteristicsDictionary = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                if (appearanceCharacteristicsDictionary != null)
                {
                    // /MK /BC holds 1, 3 or 4 components for gray, RGB or CMYK. Any other length,
                    // including an empty array, gives null.
                    PdfCosArray colorArray = appearanceCharacteristicsDictionary.GetKeyValueAsArray("/BC", null);
                    if (colorArray != null)
                    {
                        double[] componentsBorder = colorArray.ToDoubleArray();
                        switch (componentsBorder.Length)
                        {
                            case 1:
                                borderColor = new PdfGrayColor(componentsBorder[0]);
                                break;
                            case 3:
                                // Components in the range 0 to 1 are scaled to bytes with
                                // rounding; for example, 0.5 gives 255*0.5+0.5 = 128.
                                byte r = (byte)(255 * componentsBorder[0] + 0.5);
                                byte g = (byte)(255 * componentsBorder[1] + 0.5);
                                byte b = (byte)(255 * componentsBorder[2] + 0.5);
                                borderColor = new PdfRgbColor(r, g, b);
                                break;
                            case 4:
                                borderColor = new PdfCmykColor(componentsBorder[0],
                                                               componentsBorder[1],
                                                               componentsBorder[2], 
                                                               componentsBorder[3]);
                                break;
                        }
                    }
                }

                return borderColor;
            }
        }
        /// <summary>
        /// Gets field border width.
        /// </summary>
        public double BorderWidth
        {
            get
            {
                // Width 1 applies when /BS or its /W is missing. A width of 0 or less makes
                // DrawBorder draw nothing.
                double width = 1;
                PdfCosDictionary borderStyleDictionary = this.AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                if (borderStyleDictionary != null)
                {
                    width = borderStyleDictionary.GetKeyValueAsDouble("/W", 1);   
                }
                return width;
            }
        }

        /// <summary>
        /// Gets the background color.
        /// Returns null if no background color is specified.
        /// </summary>
        public PdfColor BackgroundColor
        {
            get
            {
                PdfColor backgroundColor = null;
                PdfCosDictionary appearanceCharacteristicsDictionary = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                if (appearanceCharacteristicsDictionary != null)
                {
                    // /MK /BG follows the same component-count rules and byte rounding as /BC in
                    // BorderColor.
                    PdfCosArray colorArray = appearanceCharacteristicsDictionary.GetKeyValueAsArray("/BG", null);
                    if (colorArray != null)
                    {
                        double[] componentsBackground = colorArray.ToDoubleArray();
                        switch (componentsBackground.Length)
                        {
                            case 1:
                                backgroundColor = new PdfGrayColor(componentsBackground[0]);
                                break;
                            case 3:
                                byte r = (byte)(255 * componentsBackground[0] + 0.5);
                                byte g = (byte)(255 * componentsBackground[1] + 0.5);
                                byte b = (byte)(255 * componentsBackground[2] + 0.5);
                                backgroundColor = new PdfRgbColor(r, g, b);
                                break;
                            case 4:
                                backgroundColor = new PdfCmykColor(componentsBackground[0],
                                                               componentsBackground[1],
                                                               componentsBackground[2],
                                                               componentsBackground[3]);
                                break;
                        }
                    }
                }

                return backgroundColor;
            }
        }

        /// <summary>
        /// Gets text/glyph (font) color.
        /// Returns null if no text/glyph (font) color is specified.
        /// </summary>
        public PdfColor TextColor
        {
            get
            {
                PdfColor color = null;
                string da = FormFieldHelper.GetDefaultAppearance(this.AnnotationDictionary);
                // Tokens are split on spaces and line breaks. Each color operator takes its
                // operands from the tokens just before it, and a missing or non-numeric operand
                // makes the parse throw.
                if (da != "")
                {
                    string[] parts = da.Split(new char[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);

                    //read from end instead from begining
                    for (int i = parts.Length - 1; i >= 0; i--)
                    {
                        switch (parts[i])
                        {
                            case "g":
                                color = new PdfGrayColor(double.Parse(parts[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture));
                                break;
                            case "rg":
                                double b = double.Parse(parts[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture);
                                double g = double.Parse(parts[i - 2], NumberStyles.Float, CultureInfo.InvariantCulture);
                                double r = double.Parse(parts[i - 3], NumberStyles.Float, CultureInfo.InvariantCulture);
                                color = new PdfRgbColor((byte)(r * 255 + 0.5), (byte)(g * 255 + 0.5), (byte)(b * 255 + 0.5));
                                break;
                            case "k":
                                double y = double.Parse(parts[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture);
                                double m = double.Parse(parts[i - 2], NumberStyles.Float, CultureInfo.InvariantCulture);
                                double c = double.Parse(parts[i - 3], NumberStyles.Float, CultureInfo.InvariantCulture);
                                double k = double.Parse(parts[i - 4], NumberStyles.Float, CultureInfo.InvariantCulture);
                                color = new PdfCmykColor(k, c, m, y);
                                break;
                            case "sc":
                                // Collects the consecutive numeric tokens before sc, stopping at
                                // the first non-number, and picks gray, RGB or CMYK by their
                                // count. Any other count leaves color null, and the scan
                                // continues.
                                var list = new System.Collections.Generic.List<double>();
                                for (int j = i - 1; j >= 0; j--)
                                {
                                    double component = 0;
                                    if (!double.TryParse(parts[j], NumberStyles.Float, CultureInfo.InvariantCulture, out component))
                                    {
                                        break;
                                    }
                                    list.Insert(0, component);
                                }

                                switch (list.Count)
                                {
                                    case 1:
                                        color = new PdfGrayColor(list[0]);
                                        break;
                                    case 3:
                                        color = new PdfRgbColor((byte)(list[0] * 255 + 0.5), (byte)(list[1] * 255 + 0.5), (byte)(list[2] * 255 + 0.5));
                                        break;
                                    case 4:
                                        color = new PdfCmykColor(list[0], list[1], list[2], list[3]);
                                        break;
                                }
                                break;
                        }

                        // Stops at the rightmost operator that produced a color.
                        if (color != null) break;
                    }
                }
                return color;
            }
        }

        /// <summary>
        /// Gets the field's rotation (clockwise) relative to the page.
        /// Valid rotation values are: 0, 90, 180 and 270.
        /// </summary>
        public override int Rotation
        {
            get
            {
                int rotation = 0;
                PdfCosDictionary appearanceCharacteristicsDictionary = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                if (appearanceCharacteristicsDictionary != null)
                {
                    // Read from /MK /R, and 0 when /MK or /R is missing.
                    rotation = appearanceCharacteristicsDictionary.GetKeyValueAsInt("/R", 0);
                }
                return rotation;
            }
            set
            {
                // Only 0, 90, 180 and 270 are accepted; for example, -90 and 360 throw.
                if (!(value == 0 || value == 90 || value == 180 || value == 270))
                {
                    throw new ArgumentOutOfRangeException("Rotation");
                }
                // Only a real change writes /MK /R, creating /MK if needed, and regenerates the
                // appearance.
                if (value != this.Rotation)
                {
                    PdfCosDictionary appearanceCharacteristicsDictionary = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                    if (appearanceCharacteristicsDictionary == null)
                    {
                        appearanceCharacteristicsDictionary = new PdfCosDictionary();
                        this.AnnotationDictionary[PdfNames.MK] = appearanceCharacteristicsDictionary;
                    }

                    appearanceCharacteristicsDictionary[PdfNames.R] = new PdfCosNumber(value);
                    CreateAppearance();
                }
            }
        }

        /// <summary>
        /// Gets widget text/glyph font.
        /// </summary>
        public PdfFont Font
        {
            get
            {
                return this.font;
            }
        }
        /// <summary>
        /// Gets widget visibility.
        /// </summary>
        public PdfFieldWidgetVisibility Visibility
        {
            get
            {
                PdfFieldWidgetVisibility visibility = PdfFieldWidgetVisibility.Visible;
                // Hidden wins over NoView, which wins over Print. With none of them set the result
                // is VisibleNonPrintable, and with only Print set it is Visible.
                int selector = 3;//Default case for .NET
                
                if (Hidden)
                {
                    selector = 0;
                }
                else if (NoView)
                {
                    selector = 1;
                }
                else if (Print)
                {
                    selector = 3;
                }
                else
                {
                    selector = 2;
                }

                switch (selector)
                {
                    case 3:
                        visibility = PdfFieldWidgetVisibility.Visible;
                        break;
                    case 2:
                        visibility = PdfFieldWidgetVisibility.VisibleNonPrintable;
                        break;
                    case 1:
                        visibility = PdfFieldWidgetVisibility.HiddenPrintable;
                        break;
                    case 0:
                        visibility = PdfFieldWidgetVisibility.Hidden;
                        break;
                }

                return visibility;
            }

        }
        #endregion Public properties.

        #region Public methods.

        /// <summary>
        /// Flattens annotation content to the parent page as or into the specified structure element.
        /// </summary>
        /// <param name="structureElement">The structure element to flatten content into as. If null, then flattening as independent content.</param>
        public override void Flatten(PdfStructureElement structureElement)
        {
            // The page is saved before the base call and set again afterwards, so the removal
            // below can reach the page's Fields; it is cleared at the end.
            PdfPage theParentPage = this.Page;
            base.Flatten(structureElement);
            this.page = theParentPage;
            // The last widget takes the whole field off the page, and through the page collection
            // off the document form once no widgets remain; otherwise only this widget leaves the
            // field.
            if (this.Field.Widgets.Count == 1)
            {
                this.page.Fields.Remove(this.Field);
            }
            else
            {
                this.Field.Widgets.Remove(this);
            }
            this.page = null;
        }
        #endregion Public methods.

        #region Internal methods.
        internal override void LoadAppearance()
        {
            base.LoadAppearance();
            string fontDictionaryName = "";
            double fontSize = 0;
            string da = FormFieldHelper.GetDefaultAppearance(this.AnnotationDictionary);
            if (da != "")
            {
                string[] parts = da.Split(new char[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                // The scan runs backward without stopping, so the first Tf in the string is the
                // one kept; for example, "/Helv 12 Tf 0 g" gives the name "/Helv" and size 12.
                for (int i = parts.Length - 1; i >= 0; i--)
                {
                    if (parts[i] == "Tf")
                    {
                        if (i - 2 >= 0)
                        {
                            fontDictionaryName = parts[i - 2];
                        }
                        // A size that fails to parse stays 0.
                        double.TryParse(parts[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out fontSize);
                    }
                }
            }

            if (fontDictionaryName != "")
            {
                // The name from Tf is looked up in the font resources reached from the annotation;
                // a found font gets the parsed size.
                PdfCosDictionary resourcesDictionary = FormFieldHelper.FindFont(this.AnnotationDictionary, fontDictionaryName);
                if (resourcesDictionary != null)
                {
                    this.font = PdfFont.FromDictionary(resourcesDictionary);
                    if (this.font != null)
                    {
                        this.font.Size = fontSize;
                    }
                }
            }
        }
        #endregion Internal methods.

        #region Private methods.
        internal override void LoadActions()
		{
			base.LoadActions();
			PdfCosDictionary addActionDictionary = this.AnnotationDictionary[PdfNames.AA] as PdfCosDictionary;
			if (addActionDictionary != null)
			{
				// The fields are passed by ref so InitAdditionalAction can assign them when the
				// entry exists.
				InitAdditionalAction(addActionDictionary, "/Fo", ref this.additionalAction);
				InitAdditionalAction(addActionDictionary, "/Bl", ref this.withFieldAdditionalAction);
			}
		}

        /// <summary>
        /// Builds a default appearance string from an optional font and color, leaving out each
        /// part that is null. Numbers use the invariant culture and at most six decimals, for
        /// example 0.1234567 becomes 0.123457, and each part ends with a space.
        /// </summary>
        internal virtual string BuildDefaultAppearance(PdfFont font, PdfColor color)
        {
            string fontPart = "";
            if (font != null)
            {
                fontPart = string.Format(CultureInfo.InvariantCulture,
                           "{0} {1:0.######} Tf ",
                           font.BaseFontWithoutSubsetTag,
                           font.Size);
            }

            string colorPart = "";
            if (color != null)
            {
                // The component count that Encode returns selects g, rg or k; any other count
                // leaves out the color part.
                switch (color.Encode(doubleBuffer, 0))
                {
                    case 1:
                        colorPart = string.Format(CultureInfo.InvariantCulture,
                                                  "{0:0.######} g ",
                                                  doubleBuffer[0]);
                        break;
                    case 3:
                        colorPart = string.Format(CultureInfo.InvariantCulture,
                                                  "{0:0.######} {1:0.######} {2:0.######} rg ",
                                                  doubleBuffer[0], doubleBuffer[1], doubleBuffer[2]);
                        break;
                    case 4:
                        colorPart = string.Format(CultureInfo.InvariantCulture,
                                                  "{0:0.######} {1:0.######} {2:0.######} {3:0.######} k ",
                                                  doubleBuffer[0], doubleBuffer[1], doubleBuffer[2], doubleBuffer[3]);
                        break;
                }
            }

            return fontPart + colorPart;
        }

        /// <summary>
        /// Paints the background as a filled rectangle covering the whole appearance box, from
        /// (0,0) to width by height; nothing is drawn when there is no /MK /BG color.
        /// </summary>
        internal virtual void FillAppearanceStream(PdfAnnotationAppearance appearance)
        {
            PdfColor backgroundColor = BackgroundColor;
            if (backgroundColor != null)
            {
                var width = appearance.Width;
                var height = appearance.Height;

                GraphicsHelper.MoveTo(appearance.Graphics.ContentStream.InternalStream, 0, 0);
                GraphicsHelper.LineTo(appearance.Graphics.ContentStream.InternalStream, width, 0);
                GraphicsHelper.LineTo(appearance.Graphics.ContentStream.InternalStream, width, height);
                GraphicsHelper.LineTo(appearance.Graphics.ContentStream.InternalStream, 0, height);

                GraphicsHelper.ClosePath(appearance.Graphics.ContentStream.InternalStream);
                GraphicsHelper.SetFillColorSpace(appearance.Graphics.ContentStream.InternalStream, backgroundColor.ColorSpace.Name);

                int colorComponentsCount = backgroundColor.Encode(doubleBuffer, 0);
                GraphicsHelper.SetFillColor(appearance.Graphics.ContentStream.InternalStream, backgroundColor.ColorSpace, doubleBuffer, 0, colorComponentsCount);
                GraphicsHelper.FillPath(appearance.Graphics.ContentStream.InternalStream);
            }
        }

        /// <summary>
        /// Strokes a rectangle inset by half the border width, so the line, centred on its path,
        /// stays inside the box; for example, width 2 on a 100 by 20 box runs from (1,1) to
        /// (99,19).
        /// </summary>
        internal virtual double[] DrawBorder(PdfAnnotationAppearance appearance, bool fillBackground)
        {
            PdfColor borderColor = BorderColor;
            double borderWidth = BorderWidth;

            double left = 0.0;
            double right = 0.0;
            double top = 0.0;
            double bottom = 0.0;
            if (borderColor != null)
            {
                if (borderWidth > 0)
                {
                    double w = appearance.Width;
                    double h = appearance.Height;
                    GraphicsHelper.MoveTo(appearance.Graphics.ContentStream.InternalStream, borderWidth / 2, borderWidth / 2);
                    GraphicsHelper.LineTo(appearance.Graphics.ContentStream.InternalStream, w - borderWidth / 2, borderWidth / 2);
                    GraphicsHelper.LineTo(appearance.Graphics.ContentStream.InternalStream, w - borderWidth / 2, h - borderWidth / 2);
                    GraphicsHelper.LineTo(appearance.Graphics.ContentStream.InternalStream, borderWidth / 2, h - borderWidth / 2);

                    GraphicsHelper.ClosePath(appearance.Graphics.ContentStream.InternalStream);
                    GraphicsHelper.SetStrokeColorSpace(appearance.Graphics.ContentStream.InternalStream, borderColor.ColorSpace.Name);

                    int colorComponentsCount = borderColor.Encode(doubleBuffer, 0);
                    GraphicsHelper.SetStrokeColor(appearance.Graphics.ContentStream.InternalStream, borderColor.ColorSpace, doubleBuffer, 0, colorComponentsCount);

                    GraphicsHelper.SetLineWidth(appearance.Graphics.ContentStream.InternalStream, borderWidth);

                    GraphicsHelper.StrokePath(appearance.Graphics.ContentStream.InternalStream);
                    // Each returned inset (left, top, right, bottom) equals the full border width.
                    // They stay 0 when there is no border color or the width is not positive.
                    left = borderWidth;
                    top = borderWidth;
                    right = borderWidth;
                    bottom = borderWidth;
                }
            }
            return new double[] { left, top, right, bottom };
        }
        #endregion Private methods.
    }
}
