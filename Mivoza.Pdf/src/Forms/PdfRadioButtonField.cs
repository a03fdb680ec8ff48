/*
 * Models a radio button field whose value is the export value of its checked widget, plus a widget
 * that draws a round or square background and border. Reading the value scans widgets in order and
 * returns the first checked one's export value, or an empty string. Setting a text value unchecks
 * every widget and then checks the first whose export value matches.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Radio button field.
	/// </summary>
	public class PdfRadioButtonField : PdfField
	{
		#region constructors
		internal PdfRadioButtonField(string name, PdfCosDictionary fieldDictionary, bool fieldCanHaveKids) :
			base(name)
		{
			// The name is validated before the dictionary is bound.
			ValidateName(name);
			
			Type = PdfFieldType.RadioButton;
			CosDictionary = fieldDictionary;

			if (fieldCanHaveKids)
			{
				this.name = name;
				ParentCosDictionary = FormFieldHelper.CreateParentFields(CosDictionary);
			}

			AddWidgets();
		}
		#endregion

		#region public properties

		/// <summary>
		/// Sets Checked status.
		/// </summary>
		public bool Checked
		{
			set
			{
				// Applies the same state to every widget, so true checks all of them.
				for (int i = 0; i < Widgets.Count; i++)
				{
					var widget = (Widgets[i] as PdfRadioButtonWidget);
					widget.Checked = value;
				}
			}
		}

		#endregion

		protected override object GetFieldValue()
		{
			for (int i = 0; i < Widgets.Count; i++)
			{
				var widget = (Widgets[i] as PdfRadioButtonWidget);
				if (widget.Checked)
				{
					return widget.ExportValue;
				}
			}
			return "";
		}

		protected override void SetFieldValue(object value)
		{
			if (value == null)
			{
				Checked = false;
				return;
			}
			// Only an exact bool sets every widget at once; other values are compared as strings,
			// and a value matching no export value leaves all widgets unchecked.
			if (value.GetType() == typeof(bool))
			{
				Checked = (bool) value;
				return;
			}
			var stateValue = value.ToString();
			Checked = false;
			for (int i = 0; i < Widgets.Count; i++)
			{
				var widget = (Widgets[i] as PdfRadioButtonWidget);
				if (widget.ExportValue == stateValue)
				{
					widget.Checked = true;
					return;
				}
			}
		}
	}

	#region PdfRadioButtonWidget

	public class PdfRadioButtonWidget : PdfCheckWidget
	{
		#region Internal Constructors
		internal PdfRadioButtonWidget(PdfCosDictionary dict) : base(dict)
		{
		}
		#endregion

		#region DrawCheckAppearance
		internal override void FillAppearanceStream(
			Mivoza.Pdf.Annotations.PdfAnnotationAppearance appearance)
		{
			var backgroundColor = BackgroundColor;
			if (backgroundColor != null)
			{
				var brush = new Mivoza.Pdf.Graphics.PdfBrush(backgroundColor);
				if (CheckStyle == PdfCheckStyle.Circle)
				{
					appearance.Graphics.DrawEllipse(brush, 0, 0, appearance.Width, appearance.Height);
				}
				else
				{
					appearance.Graphics.DrawRectangle(brush, 0, 0, appearance.Width, appearance.Height);
				}
			}
		}

		internal override double[] DrawBorder(Mivoza.Pdf.Annotations.PdfAnnotationAppearance appearance, bool reference)
		{
			var borderColor = BorderColor;
			var borderWidth = BorderWidth;

			// A colored border of width 0 is drawn 1 point wide and a width without color is drawn
			// black; with neither, nothing is stroked and all four widths are 0.
			if (borderWidth == 0)
			{
				if (borderColor != null)
				{
					borderWidth = 1;
				}
			}
			if ((borderWidth != 0) && (borderColor == null))
			{
				borderColor = new Mivoza.Pdf.Graphics.PdfRgbColor(0, 0, 0);
			}

			double lb = 0;
			double bb = 0;
			double rb = 0;
			double tb = 0;

			if (borderColor != null)
			{
				var pen = new Mivoza.Pdf.Graphics.PdfPen(borderColor, borderWidth);
				if (CheckStyle == PdfCheckStyle.Circle)
				{
					// The stroke is inset by half its width so it stays inside the box, e.g. width
					// 2 on a 20 by 20 box strokes from 1,1 with size 18.
					appearance.Graphics.DrawEllipse(pen,
						borderWidth / 2, borderWidth / 2,
						appearance.Width - borderWidth, appearance.Height - borderWidth);
				}
				else // just a square
				{
					appearance.Graphics.DrawRectangle(pen,
						borderWidth / 2, borderWidth / 2,
						appearance.Width - borderWidth,
						appearance.Height - borderWidth);
				}

				tb = rb = bb = lb = borderWidth;
			}

			return new double[] { lb, bb, rb, tb };
		}
		#endregion
	}

	#endregion
}
