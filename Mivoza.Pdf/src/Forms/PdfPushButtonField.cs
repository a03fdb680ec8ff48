/*
 * Models a push button field and its widgets. The field constructor binds the given COS
 * dictionary, optionally builds parent field entries, and creates widgets; Caption and
 * AlternateName come from the first widget's /MK dictionary. Each widget loads its extra
 * appearance streams and /MK icon. CreateAppearance rebuilds the normal appearance in a fixed
 * order: background, border and interior clip, then caption text and icon placed by /Q alignment
 * and /MK /TP layout.
 */
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Push button field.
	/// </summary>
	public class PdfPushButtonField : PdfField
	{
		#region constructors
		internal PdfPushButtonField(string name, PdfCosDictionary fieldDictionary, bool fieldCanHaveKids) :
			base(name)
		{
			Type = PdfFieldType.PushButton;
			CosDictionary = fieldDictionary;

			if (fieldCanHaveKids)
			{
				// Only a field that can have kids records its name and gets parent field
				// dictionaries from FormFieldHelper.
				this.name = name;
				ParentCosDictionary = FormFieldHelper.CreateParentFields(CosDictionary);
			}

			AddWidgets();
		}
		#endregion

		#region public properties

		/// <summary>
		/// Gets caption (CA) of first widget.
		/// </summary>
		public string Caption
		{
			get
			{
				// Reads the first widget, so at least one widget must exist and it must be a
				// PdfPushButtonWidget.
				return (Widgets[0] as PdfPushButtonWidget).Caption;
			}
		}

		/// <summary>
		/// Gets alternate name of field (TU or Caption).
		/// </summary>
		public override string AlternateName
		{
			get
			{
				var nAlternateName = base.AlternateName;
				// Falls back to the caption only when the base name is the empty string.
				if (nAlternateName == "")
				{
					nAlternateName = Caption;
				}
				return nAlternateName;
			}
		}

		#endregion
	}

	#region PdfPushButton

	public class PdfPushButtonWidget : PdfFieldWidget
	{
		#region private fields and properties
		PdfAnnotationAppearance rolloverAppearance;
		PdfAnnotationAppearance downAppearance;
		PdfFormXObject iconXObject;

		PdfSize iconSize;
		#endregion

		#region Internal Constructors
		internal PdfPushButtonWidget(PdfCosDictionary dict) : base(dict)
		{
		}
		#endregion

		#region public properties

		/// <summary>
		/// Gets widget caption.
		/// </summary>
		public string Caption
		{
			get
			{
				var a = "";
				var mkDictionary = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
				if (mkDictionary != null)
				{
					// A missing /MK or /CA gives an empty caption, which makes DrawAppearance skip
					// text.
					a = mkDictionary.GetKeyValueAsString("/CA", "");
				}
				return a;
			}
		}

		/// <summary>
		/// Gets widget icon layout.
		/// </summary>
		public PdfPushButtonIconLayout IconLayout
		{
			get
			{
				var a = PdfPushButtonIconLayout.NoIcon;
				var mkDictionary = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
				if (mkDictionary != null)
				{
					// /TP is cast straight to the enum; a missing /TP gives value 0, and a missing
					// /MK gives NoIcon.
					a = (PdfPushButtonIconLayout)mkDictionary.GetKeyValueAsInt("/TP", 0);
				}
				return a;
			}
		}

		/// <summary>
		/// Gets text align.
		/// </summary>
		public Graphics.PdfStringHorizontalAlign Align
		{
			get
			{
				// /Q defaults to 1 when absent.
				return (Graphics.PdfStringHorizontalAlign)AnnotationDictionary.GetKeyValueAsInt("/Q", 1);
			}
		}
		#endregion

		#region internal methods

		internal override void LoadAppearance()
		{
			base.LoadAppearance();
			// load additional reference XObjects
			var appearanceGeneratorDictionary = AnnotationDictionary[PdfNames.AP] as PdfCosDictionary;
			if (appearanceGeneratorDictionary != null)
			{
				// The /N stream becomes the normal appearance, /R the rollover appearance and /D
				// the down appearance.
				var rollover = appearanceGeneratorDictionary[PdfNames.N] as PdfCosStream;
				if (rollover != null)
				{
					appearance = new PdfAnnotationAppearance(rollover);
				}
				var down = appearanceGeneratorDictionary[PdfNames.R] as PdfCosStream;
				if (down != null)
				{
					rolloverAppearance = new PdfAnnotationAppearance(down);
				}
				var normalStream = appearanceGeneratorDictionary[PdfNames.D] as PdfCosStream;
				if (normalStream != null)
				{
					downAppearance = new PdfAnnotationAppearance(normalStream);
				}
			}
			var mkDictionary = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
			if (mkDictionary != null)
			{
				// An /MK /I stream is wrapped as a form XObject and its size kept for layout;
				// DrawAppearance draws it only when both width and height are positive.
				var iconResource = mkDictionary[PdfNames.I] as PdfCosStream;
				if (iconResource != null)
				{
					iconXObject = new PdfFormXObject(iconResource);
					iconSize = new PdfSize(iconXObject.Width, iconXObject.Height);
				}
			}
		}

		internal override void CreateAppearance()
		{
			// A widget with an empty rectangle gets no appearance.
			if (Rectangle.IsEmpty)
			{
				return;
			}

			// create reference XObject even if it contains no graphics
			var rect = Rectangle;
			var rot = Rotation;
			var w = rect.Width;
			var h = rect.Height;
			// For quarter turns width and height swap, e.g. a 100 by 20 rectangle rotated 90 gets
			// a 20 by 100 appearance, which the unrotate matrix maps back onto the page.
			if (rot == 90 || rot == 270 || rot == -90 || rot == -270)
			{
				var temporary = w;
				w = h;
				h = temporary;
			}
			NormalAppearance = new PdfAnnotationAppearance(w, h);
			NormalAppearance.Graphics.Reset();
			var matrix = GetUnrotateMatrix();
			appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;
			DrawAppearance(appearance, "/N");

		}

		// PDF32000 12.7.4.3
		private void DrawAppearance(PdfAnnotationAppearance yAppearance, string appearanceState)
		{
			// Background comes first, then the border, whose widths are used as [left, bottom,
			// right, top]; everything after is clipped to the rectangle inside those widths.
			var rectInternalW = yAppearance.Width;
			var rectInternalH = yAppearance.Height;

			FillAppearanceStream(yAppearance);

			var width = DrawBorder(yAppearance, appearanceState == "/D");
			GraphicsHelper.DrawRectangle(yAppearance.Graphics.ContentStream.InternalStream,
				width[0], width[1],
				rectInternalW - width[0] - width[2],
				rectInternalH - width[1] - width[3], 0);
			GraphicsHelper.ClipNonZero(yAppearance.Graphics.ContentStream.InternalStream);

			var caption = Caption;
			// Without a font or caption the stream is closed holding only background and border.
			if ((Font == null) || (string.IsNullOrEmpty(caption)))
			{
				yAppearance.Graphics.CompressAndClose();
				return;
			}

			var captionFont = appearanceFont ?? Font;
			captionFont.RecordUsedGlyphs(caption);

			var resources = yAppearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
			if (resources == null)
			{
				resources = new PdfCosDictionary();
				yAppearance.ContentStreamContainer[PdfNames.Resources] = resources;
			}

			var fonts = resources[PdfNames.Font] as PdfCosDictionary;
			if (fonts == null)
			{
				fonts = new PdfCosDictionary();
				resources[PdfNames.Font] = fonts;
			}

			// add only dictionary without font glyphs, it is not embedded into appearance font
			fonts[captionFont.BaseFontWithoutSubsetTag] = captionFont.FontDictionary;

			// The full /ProcSet list is written each time, replacing any earlier one.
			var procSets = new PdfCosArray();
			procSets.Add(PdfNames.PDF);
			procSets.Add(PdfNames.Text);
			procSets.Add(PdfNames.ImageC);
			procSets.Add(PdfNames.ImageB);
			procSets.Add(PdfNames.ImageI);
			resources[PdfNames.ProcSet] = procSets;

			TokenWriter.WriteText(yAppearance.Graphics.ContentStream.InternalStream, "BT\n");

			var fontCommand = BuildDefaultAppearance(captionFont, TextColor);
			// here applies rule: text size equals rectangle size (style.size = 0)
			if (captionFont.Size == 0)
			{
				// Size 0 becomes a fixed 10 points and the font command is rebuilt; the font
				// object keeps size 10 afterwards.
				captionFont.Size = 10;
				fontCommand = BuildDefaultAppearance(captionFont, TextColor);
			}
			TokenWriter.WriteText(yAppearance.Graphics.ContentStream.InternalStream, fontCommand + "\n");

			// calculate text position
			var posy = (rectInternalH - Font.CapHeight) / 2;
			if (posy < 0)
			{
				posy = 1;
			}

			var posx = (rectInternalW - width[0] - 2 - width[1] - 2 - Font.GetTextWidth(caption)) / 2;

			// With width 100, border 1 and caption width 40: Left and Justified start at max(2 ×
			// 1, 2) = 2, Center at (100 − 40) / 2 = 30, Right at 100 − 1 − 2 − 40 = 57; other
			// values keep the estimate above.
			switch (Align)
			{
				case Graphics.PdfStringHorizontalAlign.Left:
				case Graphics.PdfStringHorizontalAlign.Justified:
					posx = System.Math.Max(width[0] * 2, 2);
					break;
				case Graphics.PdfStringHorizontalAlign.Center:
					posx = (rectInternalW - Font.GetTextWidth(caption)) / 2;
					break;
				case Graphics.PdfStringHorizontalAlign.Right:
					posx = rectInternalW - width[2] - 2 - Font.GetTextWidth(caption);
					break;
				default:
					break;
			}

			// output icon
			if ((iconXObject != null) && (iconSize.Width > 0) && (iconSize.Height > 0))
			{
				switch (IconLayout)
				{
					// IconTop and IconBottom center the icon horizontally and center icon plus cap
					// height vertically; e.g. height 40, cap 7, icon 20 puts the icon at y 6.5 and
					// text at 34.5 for IconTop, and the icon at 14.5 and text at 7.5 for
					// IconBottom.
					case PdfPushButtonIconLayout.IconTop:
						var posyTop = (rectInternalH - Font.CapHeight - iconSize.Height) / 2;
						yAppearance.Graphics.DrawFormXObject(
							iconXObject,
							(yAppearance.Width - iconSize.Width) / 2,
							posyTop,
							iconSize.Width,
							iconSize.Height);
						posy = posyTop + iconSize.Height + Font.CapHeight + 1;
						break;
					case PdfPushButtonIconLayout.IconBottom:
						var posyBottom = (rectInternalH - Font.CapHeight - iconSize.Height) / 2 + Font.CapHeight + 1;
						yAppearance.Graphics.DrawFormXObject(
							iconXObject,
							(yAppearance.Width - iconSize.Width) / 2,
							posyBottom,
							iconSize.Width,
							iconSize.Height);

						posy = posyBottom - Font.CapHeight;
						break;
					// The icon stays vertically centered while the text or icon shifts along x by
					// the icon width (half of it for Center) plus a 1-point gap.
					case PdfPushButtonIconLayout.IconLeft:
						var y = (rectInternalH - iconSize.Height) / 2;

						switch (Align)
						{
							case Graphics.PdfStringHorizontalAlign.Left:
							case Graphics.PdfStringHorizontalAlign.Justified:
								yAppearance.Graphics.DrawFormXObject(
									iconXObject,
									posx,
									y,
									iconSize.Width,
									iconSize.Height);
								posx = posx + iconSize.Width + 1;
								break;
							case Graphics.PdfStringHorizontalAlign.Center:
								yAppearance.Graphics.DrawFormXObject(
									iconXObject,
									posx - iconSize.Width / 2,
									y,
									iconSize.Width,
									iconSize.Height);
								posx = posx + iconSize.Width / 2 + 1;
								break;
							case Graphics.PdfStringHorizontalAlign.Right:
								yAppearance.Graphics.DrawFormXObject(
									iconXObject,
									posx - iconSize.Width - 1,
									y,
									iconSize.Width,
									iconSize.Height);
								break;
							default:
								break;
						}
						break;
					// The icon follows the text at posx + text width + 1; Center and Right first
					// move the text left by half or all of the icon width.
					case PdfPushButtonIconLayout.IconRight:
						var yr = (rectInternalH - iconSize.Height) / 2;

						switch (Align)
						{
							case Graphics.PdfStringHorizontalAlign.Left:
							case Graphics.PdfStringHorizontalAlign.Justified:
								{
									yAppearance.Graphics.DrawFormXObject(
										iconXObject,
										posx + Font.GetTextWidth(caption) + 1,
										yr,
										iconSize.Width,
										iconSize.Height);
								}
								break;
							case Graphics.PdfStringHorizontalAlign.Center:
								posx = posx - iconSize.Width / 2;
								yAppearance.Graphics.DrawFormXObject(
									iconXObject,
									posx + Font.GetTextWidth(caption) + 1,
									yr,
									iconSize.Width,
									iconSize.Height);
								break;
							case Graphics.PdfStringHorizontalAlign.Right:
								posx = posx - iconSize.Width;
								yAppearance.Graphics.DrawFormXObject(
									iconXObject,
									posx + Font.GetTextWidth(caption) + 1,
									yr,
									iconSize.Width,
									iconSize.Height);
								break;
							default:
								break;
						}
						break;
					// Both center the icon in the whole appearance; IconOverlay still draws the
					// caption on top afterwards.
					case PdfPushButtonIconLayout.IconOnly:
					case PdfPushButtonIconLayout.IconOverlay:
						yAppearance.Graphics.DrawFormXObject(
							iconXObject,
							(yAppearance.Width - iconSize.Width) / 2,
							(yAppearance.Height - iconSize.Height) / 2,
							iconSize.Width,
							iconSize.Height);
						break;
					default:
						break;
				}
			}

			if (IconLayout != PdfPushButtonIconLayout.IconOnly)
			{
				// Td positions the text, then Tj shows the font's encoded bytes for the caption.
				TokenWriter.WriteNumbers(yAppearance.Graphics.ContentStream.InternalStream, new double[] { posx, posy });
				TokenWriter.WriteText(yAppearance.Graphics.ContentStream.InternalStream, "Td\n");

				var textCommand = captionFont.EncodeString(caption, false);
				yAppearance.Graphics.ContentStream.InternalStream.Write(textCommand, 0, textCommand.Length);

				TokenWriter.WriteText(yAppearance.Graphics.ContentStream.InternalStream, " Tj\n");
				TokenWriter.WriteText(yAppearance.Graphics.ContentStream.InternalStream, "ET\n");
			}

			// Closing compresses the finished stream; both exits of this method end with it.
			yAppearance.Graphics.CompressAndClose();
		}
		#endregion

	}

	#endregion
}
