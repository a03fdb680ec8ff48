/*
 * Represents one widget of a check box or radio button field. The constructor reads the widget's
 * normal appearance state names to find its export value and, when an /Opt array is present, a
 * numeric index into that array. Those two values shape CheckedStateName, which the Checked
 * property and the appearance setters use to name the "on" state. The widget switches state by
 * writing /AS on itself and /V on the field or its parent. It can load existing appearance
 * streams, or build new checked and /Off streams, drawing a mark whose shape comes from the /MK
 * /CA entry.
 */
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;
using System.Globalization;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Defines information for check box.
    /// </summary>
    public class PdfCheckWidget : PdfFieldWidget
    {
        /// <summary>
        /// -1 means the on-state name comes from the export value. Any other value means the
        /// on-state is named by this index into /Opt, such as "/1". Only the constructor assigns
        /// it.
        /// </summary>
        private int m_index;
        /// <summary>
        /// Holds the /Opt array found on the widget or, failing that, on its parent. It stays null
        /// when neither has one.
        /// </summary>
        private PdfCosArray m_optArray;
        protected string exportValue;
        /// <summary>
        /// Unchecked normal appearance. The checked normal appearance is kept in the inherited
        /// appearance field. The rollover and down fields below are assigned only by
        /// LoadAppearance.
        /// </summary>
        private PdfAnnotationAppearance normalAppearanceOfStateOff;
        private PdfAnnotationAppearance rolloverAppearance;
        private PdfAnnotationAppearance rolloverAppearanceOfStateOff;
        private PdfAnnotationAppearance downAppearance;
        private PdfAnnotationAppearance downAppearanceOfStateOff;

        // check widget is child of one field.
        internal PdfCheckWidget(PdfCosDictionary dictionary) : base(dictionary)
        {
            // "Yes" remains the export value when there is no /AP or /N entry, or when /N holds
            // only /Off.
            exportValue = "Yes";
            m_index = -1;

            PdfCosDictionary ap = AnnotationDictionary[PdfNames.AP] as PdfCosDictionary;
            if (ap != null)
            {
                PdfCosDictionary n = ap[PdfNames.N] as PdfCosDictionary;
                if (n != null)
                {
                    // Only the first key other than /Off is used, because every path after it
                    // either breaks or returns. Example: with keys /Off and /1 and /Opt ["A","B"],
                    // "1" parses to 1, which is below the length 2. The export value becomes
                    // element 1 ("B") and m_index becomes 1.
                    foreach (string key in n.Keys)
                    {
                        // skip the unchecked state.
                        if (key == "/Off")
                            continue;

                        // get export value from appearance first.
                        exportValue = SyntaxHelper.UnescapeName(key.Substring(1));

                        // if got index, find export value for radio button widget.
                        // Opt array can be located in widget or widget parent (field).
                        m_optArray = AnnotationDictionary[PdfNames.Opt] as PdfCosArray;
                        // An /Opt array on the widget itself takes precedence over one on the
                        // parent field.
                        if (m_optArray == null)
                        {
                            PdfCosDictionary d = AnnotationDictionary[PdfNames.Parent] as PdfCosDictionary;
                            if (d != null)
                                m_optArray = d[PdfNames.Opt] as PdfCosArray;
                        }

                        if (m_optArray == null)
                            // leave loop and keep export value from appearance.
                            break;

                        // if index could not be parsed, keep export value from appearance.
                        int index = -1;
                        // A non-numeric state such as "Yes" fails to parse, so the export value
                        // stays "Yes" and m_index stays -1.
                        if (false == int.TryParse(exportValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
                            break;

                        // check array length.
                        if (index >= m_optArray.Length)
                            break;

                        // get export value from array.
                        exportValue = m_optArray.GetElementAsString(index);

                        // Setting the index switches CheckedStateName and Checked to the numeric
                        // state name instead of the export value.
                        m_index = index;
                        return;
                    }
                }
            }
        }

        internal string CheckedStateName
        {
            get
            {
                // checked state name.
                string ret = "";

                // Example: with export value "Yes" and no index this returns "/" plus the escaped
                // "Yes". With index 2 it returns "/2".
                if (m_index == -1)
                    ret = "/" + SyntaxHelper.EscapeName(ExportValue);
                else
                    ret = "/" + m_index.ToString();

                return ret;
            }
        }

        internal string AppearanceState
        {
            get
            {
                // A widget without an /AS entry reads as unchecked ("/Off").
                return AnnotationDictionary.GetKeyValueAsString("/AS", "/Off");
            }
            set
            {
                // Nothing is written when the state is unchanged. The widget's own /V is updated
                // only when it already holds a non-empty value.
                if (value != this.AppearanceState)
                {
                    // set widget state.
                    AnnotationDictionary[PdfNames.AS] = new PdfCosName(value);

                    // update field value.
                    if (AnnotationDictionary.GetKeyValueAsString("/V", "") != "")
                        AnnotationDictionary[PdfNames.V] = new PdfCosName(value);
                }
            }
        }

        /// <summary>
        /// Gets the type of checkbox pattern.
        /// </summary>
        public PdfCheckStyle CheckStyle
        {
            get
            {
                // set default check style.
                PdfCheckStyle ret = PdfCheckStyle.Unknown;

                // get checkbox style from appearance characteristic dictionary.
                PdfCosDictionary mk = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                if (mk != null)
                {
                    string ca = mk.GetKeyValueAsString("/CA", "");
                    // Only these /CA strings are recognised. A missing /MK, a missing /CA or any
                    // other value leaves the style as Unknown, and DrawCheckMark then draws no
                    // mark.
                    if (ca == "4")
                        // check
                        ret = PdfCheckStyle.Check;
                    else if (ca == "l")
                        // round
                        ret = PdfCheckStyle.Circle;
                    else if ((ca == "8") || (ca == "6") || (ca == "7"))
                        // cross
                        ret = PdfCheckStyle.Cross;
                    else if (ca == "u")
                        // rhomb
                        ret = PdfCheckStyle.Diamond;
                    else if (ca == "n")
                        // square
                        ret = PdfCheckStyle.Square;
                    else if (ca == "H")
                        // star
                        ret = PdfCheckStyle.Star;
                }

                // return check style.
                return ret;
            }
        }

        /// <summary>
        /// Gets widget export value.
        /// </summary>
        public string ExportValue
        {
            get { return exportValue; }
        }

        /// <summary>
        /// Gets a Boolean value indicating whether a widget is checked or not. (For Boolean field.)
        /// </summary>
        public bool Checked
        {
            // The widget counts as checked only when /AS equals "/" plus the export value, or "/"
            // plus the index for indexed widgets. Any other state, including a missing /AS, reads
            // as false.
            get
            {
                // check index. radio button uses index as normal state name.
                if (m_index == -1)
                    // checkbox
                    return (this.AppearanceState == ("/" + this.ExportValue));
                else
                    // radio button
                    return (this.AppearanceState == ("/" + m_index.ToString()));
            }
            set
            {
                // get widget parent.
                PdfCosDictionary parent = this.Field.CosDictionary;
                // When the field dictionary has no /T or an empty one, its /Parent dictionary
                // receives /V instead.
                if (parent.GetKeyValueAsString("/T", "") == "")
                    // get root
                    parent = parent[PdfNames.Parent] as PdfCosDictionary;

                // check the value.
                if (value)
                {
                    // check.

                    // uncheck other widgets in the same group if any.
                    parent[PdfNames.V] = PdfNames.Off;
                    // /V is first reset to /Off, then every widget of the field is visited.
                    // Widgets sharing this export value are switched on and all others are
                    // switched off. /V ends as the state of the last matching widget, and it stays
                    // /Off if none match.
                    for (int i = 0; i < this.Field.Widgets.Count; i++)
                    {
                        PdfCheckWidget widget = this.Field.Widgets[i] as PdfCheckWidget;
                        if (widget.ExportValue == this.ExportValue)
                        {
                            widget.AppearanceState = SyntaxHelper.UnescapeName(widget.CheckedStateName);
                            parent[PdfNames.V] = new PdfCosName(widget.AppearanceState);
                        }
                        else
                        {
                            widget.AppearanceState = "/Off";
                        }
                    }
                }
                else
                {
                    // uncheck.
                    for (int i = 0; i < this.Field.Widgets.Count; i++)
                    {
                        // Only widgets sharing this export value are switched off, and the other
                        // widgets keep their state. /V is reset to /Off only when it equals the
                        // state of one of those widgets.
                        PdfCheckWidget widget = this.Field.Widgets[i] as PdfCheckWidget;
                        if (widget.ExportValue == this.ExportValue)
                        {
                            if (parent.GetKeyValueAsString("/V", "") == widget.AppearanceState)
                                parent[PdfNames.V] = PdfNames.Off;
                            widget.AppearanceState = "/Off";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets normal appearance for checked state.
        /// </summary>
        public PdfAnnotationAppearance CheckedStateNormalAppearance
        {
            get
            {
                return this.appearance;
            }
            set
            {
                // The state key is taken from CheckedStateName at the moment of assignment.
                // Assigning null removes the checked stream from /AP /N through
                // SetStateAppearance.
                if (this.appearance != value)
                {
                    this.appearance = value;
                    SetStateAppearance("/N", CheckedStateName, this.appearance);
                }
            }
        }

        /// <summary>
        /// Gets or sets normal appearance for unchecked state.
        /// </summary>
        public PdfAnnotationAppearance UncheckedStateNormalAppearance
        {
            get
            {
                return this.normalAppearanceOfStateOff;
            }
            set
            {
                // Assigning null removes the /Off entry. An unchanged value writes nothing.
                if (this.normalAppearanceOfStateOff != value)
                {
                    this.normalAppearanceOfStateOff = value;
                    SetStateAppearance("/N", "/Off", this.normalAppearanceOfStateOff);
                }
            }
        }

        /// <summary>
        /// State keys are re-encoded through SyntaxHelper.EscapeName so they match the keys written
        /// into the appearance dictionary; for example "/1" becomes "/" plus the encoded "1".
        /// </summary>
        private void SetStateAppearance(string appearanceKey, string state, PdfAnnotationAppearance pdfAnnotationAppearance)
        {
            // get state key.
            state = state.Substring(1);
            // The leading slash is stripped, the rest is escaped, and the slash is restored, so
            // the key matches the form used in the appearance dictionary.
            state = SyntaxHelper.EscapeName(state);
            state = "/" + state;

            // For a non-null appearance, /AP and the sub-dictionary are created on demand, and the
            // stream container is stored under the state key.
            if (pdfAnnotationAppearance != null)
            {
                PdfCosDictionary ap = AnnotationDictionary[PdfNames.AP] as PdfCosDictionary;
                if (ap == null)
                {
                    ap = new PdfCosDictionary();
                    AnnotationDictionary[PdfNames.AP] = ap;
                }

                PdfCosDictionary n = ap[appearanceKey] as PdfCosDictionary;
                if (n == null)
                {
                    n = new PdfCosDictionary();
                    ap[appearanceKey] = n;
                }

                n[state] = pdfAnnotationAppearance.ContentStreamContainer;
            }
            else
            {
                PdfCosDictionary ap = AnnotationDictionary[PdfNames.AP] as PdfCosDictionary;
                if (ap != null)
                {
                    PdfCosDictionary n = ap[appearanceKey] as PdfCosDictionary;
                    if (n != null)
                    {
                        n.RemoveKey(state);
                        // Removing the last state also drops the whole sub-dictionary, such as /N,
                        // from /AP.
                        if (n.Count == 0)
                            ap.RemoveKey(appearanceKey);
                    }
                }
            }
        }

        /// <summary>
        /// Wraps existing /N, /R and /D state streams in appearance objects without changing the
        /// document.
        /// </summary>
        internal override void LoadAppearance()
        {
            // fills field with existed data.
            PdfCosDictionary ap = AnnotationDictionary[PdfNames.AP] as PdfCosDictionary;
            if (ap != null)
            {
                PdfCosDictionary n = ap[PdfNames.N] as PdfCosDictionary;
                if (n != null)
                {
                    // The /Off key goes to the unchecked field and any other key goes to the
                    // checked field, so with several on-states the last one enumerated wins.
                    // Entries that are not streams are ignored. IsModified is cleared so loaded
                    // streams start out marked unmodified.
                    foreach (string key in n.Keys)
                    {
                        if (key == "/Off")
                        {
                            PdfCosStream state = n[key] as PdfCosStream;
                            if (state != null)
                            {
                                this.normalAppearanceOfStateOff = new PdfAnnotationAppearance(state);
                                this.normalAppearanceOfStateOff.ContentStreamContainer.IsModified = false;
                            }
                        }
                        else
                        {
                            PdfCosStream state = n[key] as PdfCosStream;
                            if (state != null)
                            {
                                this.appearance = new PdfAnnotationAppearance(state);
                                this.appearance.ContentStreamContainer.IsModified = false;
                            }
                        }
                    }
                }

                // The rollover (/R) states are split into checked and /Off the same way as /N.
                PdfCosDictionary r = ap[PdfNames.R] as PdfCosDictionary;
                if (r != null)
                {
                    foreach (string key in r.Keys)
                    {
                        if (key == "/Off")
                        {
                            PdfCosStream state = r[key] as PdfCosStream;
                            if (state != null)
                            {
                                this.rolloverAppearanceOfStateOff = new PdfAnnotationAppearance(state);
                                this.rolloverAppearanceOfStateOff.ContentStreamContainer.IsModified = false;
                            }
                        }
                        else
                        {
                            PdfCosStream state = r[key] as PdfCosStream;
                            if (state != null)
                            {
                                this.rolloverAppearance = new PdfAnnotationAppearance(state);
                                this.rolloverAppearance.ContentStreamContainer.IsModified = false;
                            }
                        }
                    }
                }

                // The down (/D) states are split the same way.
                PdfCosDictionary d = ap[PdfNames.D] as PdfCosDictionary;
                if (d != null)
                {
                    foreach (string key in d.Keys)
                    {
                        if (key == "/Off")
                        {
                            PdfCosStream state = d[key] as PdfCosStream;
                            if (state != null)
                            {
                                this.downAppearanceOfStateOff = new PdfAnnotationAppearance(state);
                                this.downAppearanceOfStateOff.ContentStreamContainer.IsModified = false;
                            }
                        }
                        else
                        {
                            PdfCosStream state = d[key] as PdfCosStream;
                            if (state != null)
                            {
                                this.downAppearance = new PdfAnnotationAppearance(state);
                                this.downAppearance.ContentStreamContainer.IsModified = false;
                            }
                        }
                    }
                }
            }
        }

        internal override void CreateAppearance()
        {
            // An empty rectangle leaves the existing appearances untouched.
            if (!Rectangle.IsEmpty)
            {
                PdfStandardRectangle bounds = this.Rectangle;
                int rotation = this.Rotation;
                double width = bounds.Width;
                double height = bounds.Height;

                // check rotation.
                if ((rotation == 90) || (rotation == 270) || (rotation == -90) || (rotation == -270))
                {
                    // For quarter-turn rotations the box is built in unrotated space. Example: a
                    // 100x20 rectangle with rotation 90 gives a 20x100 appearance.
                    double temp = width;
                    width = height;
                    height = temp;
                }

                // Assigning through the property stores the stream in appearance and registers it
                // under /N with CheckedStateName. That is why appearance is non-null on the next
                // lines.
                CheckedStateNormalAppearance = new PdfAnnotationAppearance(width, height);
                CheckedStateNormalAppearance.Graphics.Reset();

                // The same matrix array is attached to both the checked and the unchecked streams.
                PdfCosArray matrix = GetUnrotateMatrix();
                appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;
                DrawAppearance(appearance, "/N", true);

                // Assigning through the property registers this stream under /N /Off and fills
                // normalAppearanceOfStateOff for the lines below.
                UncheckedStateNormalAppearance = new PdfAnnotationAppearance(width, height);
                UncheckedStateNormalAppearance.Graphics.Reset();
                normalAppearanceOfStateOff.ContentStreamContainer[PdfNames.Matrix] = matrix;
                DrawAppearance(this.normalAppearanceOfStateOff, "/N", false);
            }
        }

        /// <summary>
        /// Draw appearance's vector for a checkbox.
        /// </summary>
        private void DrawAppearance(PdfAnnotationAppearance appearance, string appearanceKey, bool drawForCheckedState)
        {
            // Draws the background, then the border, then the mark for the checked state only. The
            // border gets down styling only for key "/D", and both callers here pass "/N".
            // CompressAndClose finishes the stream, so nothing may be written afterwards.
            FillAppearanceStream(appearance);

            // get bounding rectangle, but shrink it a little.
            double[] bounds = DrawBorder(appearance, appearanceKey == "/D");

            // the checked appearance is the unchecked box with the check mark drawn on top.
            if (drawForCheckedState)
            {
                // draw checkbox.
                DrawCheckMark(appearance, bounds);
            }

            appearance.Graphics.CompressAndClose();
        }

        private void DrawCheckMark(PdfAnnotationAppearance appearance, double[] bounds)
        {
            // The mark's rectangle sits 2 units inside the border offsets. The left and bottom
            // edges use bounds[0] and bounds[1], and the other two arguments are measured back
            // from the appearance's width and height using bounds[2] and bounds[3].
            PdfStandardRectangle rect = new PdfStandardRectangle(bounds[0] + 2, bounds[1] + 2, appearance.Width - bounds[2] - 2, appearance.Height - bounds[3] - 2);

            // set text color.
            PdfColor color = this.TextColor;
            // With no text color, no color operators and no mark are written, so the checked
            // stream looks like the unchecked one.
            if (color != null)
            {
                // Encode writes the color components into doubleBuffer and returns their count.
                // The same components set both fill and stroke, because Cross strokes while the
                // other styles fill.
                int inComponentCount = color.Encode(this.doubleBuffer, 0);

                // set color spaces and colors.
                GraphicsHelper.SetFillColorSpace(appearance.Graphics.ContentStream.InternalStream, color.ColorSpace.Name);
                GraphicsHelper.SetFillColor(appearance.Graphics.ContentStream.InternalStream, color.ColorSpace, this.doubleBuffer, 0, inComponentCount);
                GraphicsHelper.SetStrokeColorSpace(appearance.Graphics.ContentStream.InternalStream, color.ColorSpace.Name);
                GraphicsHelper.SetStrokeColor(appearance.Graphics.ContentStream.InternalStream, color.ColorSpace, this.doubleBuffer, 0, inComponentCount);

                switch (this.CheckStyle)
                {
                    // In PDF, each concatenated matrix applies inside the space set by the earlier
                    // ones. Reordering these four calls therefore changes where and how the mark
                    // lands.
                    case PdfCheckStyle.Check:
                        // translate to the upper left corner
                        GraphicsHelper.ConcatMatrix(appearance.Graphics.ContentStream.InternalStream, 1, 0, 0, 1, rect.LLX, rect.URY);

                        // scale to check
                        GraphicsHelper.ConcatMatrix(appearance.Graphics.ContentStream.InternalStream, rect.Width / 11.83, 0, 0, rect.Height / 11.426, 0, 0);

                        // translate
                        GraphicsHelper.ConcatMatrix(appearance.Graphics.ContentStream.InternalStream, 1, 0, 0, 1, -1.3007813d, 1.4000387d);

                        // flip vertically
                        GraphicsHelper.ConcatMatrix(appearance.Graphics.ContentStream.InternalStream, 1, 0, 0, -1, 0, 0);

                        // The path is written verbatim. Its coordinates only fit the rectangle
                        // through the matrices concatenated above.
                        string checkCommand = "12.867188 1.4000387 m 13.130859 1.85707 l 11.414063 3.0699606 9.8232422 4.6051168 8.3583984 6.4625387 c 6.8935547 8.3199606 5.8359375 10.139297 5.1855469 11.920547 c 4.7988281 12.175429 l 4.4648438 12.392226 4.1777344 12.609023 3.9375 12.82582 c 3.8964844 12.614882 3.7822266 12.275039 3.5947266 11.806289 c 3.3925781 11.305312 l 2.953125 10.221328 2.5825195 9.4640036 2.2807617 9.0333395 c 1.9790039 8.6026754 1.6523438 8.3697653 1.3007813 8.334609 c 1.7753906 7.9010153 2.1884766 7.6842184 2.5400391 7.6842184 c 3.0263672 7.6842184 3.5595703 8.3375387 4.1396484 9.6441793 c 4.4560547 10.347304 l 5.4931641 8.4898825 6.7456055 6.778945 8.2133789 5.2144918 c 9.6811523 3.6500387 11.232422 2.3785543 12.867188 1.4000387 c f ";
                        TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, checkCommand);
                        break;

                    case PdfCheckStyle.Circle:
                        // Fills an ellipse inscribed in the mark rectangle.
                        GraphicsHelper.DrawEllipse(appearance.Graphics.ContentStream.InternalStream, rect.LLX, rect.LLY, rect.Width, rect.Height, 0);
                        GraphicsHelper.FillPath(appearance.Graphics.ContentStream.InternalStream);
                        break;

                    // Draws both diagonals of the mark rectangle and strokes them once with line
                    // width 1.
                    case PdfCheckStyle.Cross:
                        // set line width.
                        GraphicsHelper.SetLineWidth(appearance.Graphics.ContentStream.InternalStream, 1);

                        // first diagonal
                        GraphicsHelper.DrawLine(appearance.Graphics.ContentStream.InternalStream, rect.LLX, rect.LLY, rect.URX, rect.URY);

                        // second diagonal
                        GraphicsHelper.DrawLine(appearance.Graphics.ContentStream.InternalStream, rect.LLX, rect.URY, rect.URX, rect.LLY);

                        // apply
                        GraphicsHelper.StrokePath(appearance.Graphics.ContentStream.InternalStream);
                        break;

                    // The path runs mid-left, top-middle, mid-right, bottom-middle. PDF filling
                    // closes the open subpath back to the start.
                    case PdfCheckStyle.Diamond:
                        // move
                        GraphicsHelper.MoveTo(appearance.Graphics.ContentStream.InternalStream, rect.LLX, rect.LLY + rect.Height / 2);

                        // line
                        GraphicsHelper.LineTo(appearance.Graphics.ContentStream.InternalStream, rect.LLX + rect.Width / 2, rect.URY);

                        // line
                        GraphicsHelper.LineTo(appearance.Graphics.ContentStream.InternalStream, rect.URX, rect.LLY + rect.Height / 2);

                        // line
                        GraphicsHelper.LineTo(appearance.Graphics.ContentStream.InternalStream, rect.LLX + rect.Width / 2, rect.LLY);

                        // apply
                        GraphicsHelper.FillPath(appearance.Graphics.ContentStream.InternalStream);
                        break;

                    case PdfCheckStyle.Square:
                        // Fills the whole mark rectangle.
                        GraphicsHelper.DrawRectangle(appearance.Graphics.ContentStream.InternalStream, rect.LLX, rect.LLY, rect.Width, rect.Height, 0);
                        GraphicsHelper.FillPath(appearance.Graphics.ContentStream.InternalStream);
                        break;

                    // Uses the same matrix-then-verbatim-path scheme as Check, with its own scale
                    // and offset.
                    case PdfCheckStyle.Star:
                        // translate
                        GraphicsHelper.ConcatMatrix(appearance.Graphics.ContentStream.InternalStream, 1, 0, 0, 1, rect.LLX, rect.URY);

                        // scale to star
                        GraphicsHelper.ConcatMatrix(appearance.Graphics.ContentStream.InternalStream, rect.Width / 11.9d, 0, 0, rect.Height / 11.324d, 0, 0);

                        // translate
                        GraphicsHelper.ConcatMatrix(appearance.Graphics.ContentStream.InternalStream, 1, 0, 0, 1, -1.7688802d, 3.052578d);

                        // flip vertically
                        GraphicsHelper.ConcatMatrix(appearance.Graphics.ContentStream.InternalStream, 1, 0, 0, -1, 0, 0);

                        string startCommand = "7.71875 3.052578 m 9.1236982 7.3774481 l 13.66862 7.3774481 l 9.9954424 10.051928 l 11.400391 14.376797 l 7.71875 11.702318 l 4.0371094 14.376797 l 5.4420571 10.051928 l 1.7688802 7.3774481 l 6.3138022 7.3774481 l f";
                        TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, startCommand);
                        break;

                    // Unknown style: the color operators are already in the stream, but no shape
                    // follows.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Gets widget default appearance string.
        /// </summary>
        internal override string BuildDefaultAppearance(PdfFont font, PdfColor color)
        {
            // gets default font setting, for check widget, we use ZapfDingbats as default font.
            string defaultCommand = base.BuildDefaultAppearance(font, color);
            // Without a font, ZapfDingbats at size 0 is prefixed. In PDF a size of 0 in a default
            // appearance means the size is chosen automatically.
            if (font == null)
                defaultCommand = "/ZapfDingbats 0 Tf " + defaultCommand;

            // return default setting.
            return defaultCommand;
        }
    }
}
