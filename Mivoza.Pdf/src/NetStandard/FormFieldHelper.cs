using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Forms;
using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.NetStandard
{
	class FormFieldHelper
	{
		internal static PdfCosDictionary SeparateWidget(PdfCosDictionary field)
		{
			/*
			 * A unified knowledge base may have different approaches to the
			 * representation of widget annotations and annotations fields.The
			 * general approach, supporting both PDF 1.1 and PDF 1.2 conforming
			 * readers, is to merge the widget annotation and field dictionaries
			 * into a single object, to serve simultaneously as a widget annotation
			 * and field dictionary;
			 */
			string subtype = field.GetKeyValueAsString("/Subtype", "");
			string ft = field.GetKeyValueAsString("/FT", "");
			PdfCosDictionaryContainer widget = null;
			PdfCosArray kids = field[PdfNames.Kids] as PdfCosArray;
			if (kids == null && subtype == "/Widget" && ft == "")
			{
				// a widget without field type and kids serves as its own widget
				widget = field as PdfCosDictionaryContainer;
			}
			else
			{
				// we add a separate widget kid and move the widget attributes into it
				if (kids == null)
				{
					kids = new PdfCosArray();
					field[PdfNames.Kids] = kids;
				}
				widget = new PdfCosDictionaryContainer();
				widget[PdfNames.Type] = PdfNames.Annot;
				widget[PdfNames.Subtype] = PdfNames.Widget;
				widget[PdfNames.Parent] = field;
				kids.Add(widget);
				MoveEntry("/Type", field, widget);
				MoveEntry("/Subtype", field, widget);
				MoveEntry("/Rect", field, widget);
				MoveEntry("/AP", field, widget);
				MoveEntry("/AA", field, widget);
				MoveEntry("/AS", field, widget);
				MoveEntry("/F", field, widget);
				MoveEntry("/MK", field, widget);
				MoveEntry("/BS", field, widget);
				MoveEntry("/P", field, widget);
			}
			return widget;
		}

		// Moves a widget attribute from the field to the widget
		static private void MoveEntry(string key, PdfCosDictionary source, PdfCosDictionary target)
		{
			PdfCosObject pdfCosObject = source[key];
			if (pdfCosObject != null)
			{
				source[key] = null;
				target[key] = pdfCosObject;
			}
		}

		internal static string GetDefaultAppearance(PdfCosDictionary field)
		{
			// Look for da in the current field first
			PdfCosDictionary parent = field[PdfNames.Parent] as PdfCosDictionary;
			string da = field.GetKeyValueAsString("/DA", "");
			// if there is no default appearence attribute we try look up the hierarchy to the nearest parent field with DA
			while (da == "" && parent != null)
			{
				da = parent.GetKeyValueAsString("/DA", "");
				parent = parent[PdfNames.Parent] as PdfCosDictionary;
			}

			return da;
		}

		internal static PdfCosDictionary FindFont(PdfCosDictionary field, string fontName)
		{
			PdfCosDictionary font = null;
			// looking in the widget appearence dictionary
			PdfCosDictionary ap = field[PdfNames.AP] as PdfCosDictionary;
			if (ap != null)
			{
				PdfCosDictionary n = ap[PdfNames.N] as PdfCosDictionary;
				if (n != null)
				{
					PdfCosDictionary resources = n[PdfNames.Resources] as PdfCosDictionary;
					if (resources != null)
					{
						PdfCosDictionary fonts = resources[PdfNames.Font] as PdfCosDictionary;
						if (fonts != null)
							font = fonts[fontName] as PdfCosDictionary;
					}
				}
			}

			string[] fontAliases = new string[]{ fontName, "/Helv", "/Helvetica" } ;
			for (int i = 0; i < fontAliases.Length; i++)
			{
				PdfCosDictionary parent = field;
				do
				{
					if (font == null)
					{
						if (parent != null)
						{
							// looking in the Field resources first
							PdfCosDictionary acroForm = parent[PdfNames.DR] as PdfCosDictionary;
							if (acroForm != null)
							{
								PdfCosDictionary fonts = acroForm[PdfNames.Font] as PdfCosDictionary;
								if (fonts != null)
									font = fonts.GetKeyValueAsContainer(fontAliases[i], null);
							}
							if (font != null)
								break;
							parent = parent[PdfNames.Parent] as PdfCosDictionary;
						}
					}
					else
						break;
				}
				while (parent != null);

				if (font != null)
					break;
			}

			if (font == null)
			{
				// fall back to helv
				switch (fontName)
				{
					case "/Arial":
					case "/ArialMT":
					case "/Helv":
					case "/Helvetica":
						font = new PdfCosDictionaryContainer();
						font[PdfNames.Type] = PdfNames.Font;
						font[PdfNames.Subtype] = PdfNames.Type1;
						font[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
						font[PdfNames.BaseFont] = PdfNames.Helvetica;
						break;

					case "/Cour":
					case "/Courier":
						font = new PdfCosDictionaryContainer();
						font[PdfNames.Type] = PdfNames.Font;
						font[PdfNames.Subtype] = PdfNames.Type1;
						font[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
						font[PdfNames.BaseFont] = PdfNames.Courier;
						break;
				}
			}

			return font;
		}

		internal static PdfCosDictionary GetMergedField(PdfCosDictionary field)
		{
			if (field == null)
				return null;
			PdfCosDictionaryContainer fieldReference = new PdfCosDictionaryContainer(field);
			fieldReference[PdfNames.Parent] = null;

			string t = field.GetKeyValueAsString("/T", "");
			string ft = field.GetKeyValueAsString("/FT", "");
			// FT attribute must inherited from fields ontology,T attributes combine
			PdfCosDictionary parent = field[PdfNames.Parent] as PdfCosDictionary;
			while (parent != null)
			{
				if (ft == "")
					ft = parent.GetKeyValueAsString("/FT", "");

				string pft = parent.GetKeyValueAsString("/T", "");
				if (pft == "")
					break;

				if (ft == "")
					ft = parent.GetKeyValueAsString("/FT", "");

				t = t != "" ? pft + "." + t : pft;
				// merge dictionary attributes
				foreach (string key in parent.Keys)
				{
					if (key == "/Kids" || key == "/Parent")
						continue;

					if (fieldReference[key] == null)
						fieldReference[key] = parent[key].DeepCopy();
					else if (key == "/AA")
					{
						PdfCosDictionary aa = fieldReference[PdfNames.AA] as PdfCosDictionary;
						if (aa == null)
							aa = new PdfCosDictionary();
						PdfCosDictionary newAA = parent[PdfNames.AA] as PdfCosDictionary;
						foreach (string akey in newAA.Keys)
							if (aa[akey] == null)
								aa[akey] = newAA[akey].DeepCopy();
						if (aa.Count > 0)
							fieldReference[PdfNames.AA] = aa;
					}
				}

				parent = parent[PdfNames.Parent] as PdfCosDictionary;
			}

			if (ft != "")
			// overrides the T attribute for partitial field
				fieldReference[PdfNames.T] = new PdfCosString(t);
			else //anyway we do not need this entry
				fieldReference = null;

			return fieldReference;
		}

		internal static void LoadFields(PdfCosArray kidsArray, PdfFieldCollection fields)
		{
			LoadFields(kidsArray, fields, new List<PdfCosDictionary>());
		}

		// Walks the field tree; ancestors holds the field dictionaries on the current path
		static private void LoadFields(PdfCosArray kidsArray, PdfFieldCollection fields, List<PdfCosDictionary> ancestors)
		{
			for (int i = 0; i < kidsArray.Length; i++)
			{
				PdfCosDictionary kidAndFieldSibling = kidsArray[i] as PdfCosDictionary;
				if (kidAndFieldSibling != null)
				{
					// determined whether kidAndFieldSibling is a field, it could be either field with single widget or field without widget
					PdfCosArray kids = kidAndFieldSibling[PdfNames.Kids] as PdfCosArray;
					// if kidAndFieldSibling has kid=widget ,we need to determine whether widget is the same as this field, if so this is simple field
					// if kid is widget it will have subtype=/Widget attribute,if field attribute then type=/Annot should be specified, also kid(a sibling) may have T only if it is a field
					bool isKidAndFieldSibling = kids != null && kids.Length != 0;
					if (isKidAndFieldSibling)
					{
						PdfCosDictionary kid = kids[0] as PdfCosDictionary;
						string subtype = kid.GetKeyValueAsString("/Subtype", "");
						string t = kid.GetKeyValueAsString("/T", "");
						// the bad thing is that unified approach has ambiguities in reading, so we try to remove them
						if (subtype == "/Widget" && t.Length == 0)
							isKidAndFieldSibling = false;
					}

					if (isKidAndFieldSibling)
					{
						// this is a field with widget(s) recursive call, skipping fields already on the current path
						if (!ancestors.Exists(a => object.ReferenceEquals(a, kidAndFieldSibling)))
						{
							ancestors.Add(kidAndFieldSibling);
							LoadFields(kids, fields, ancestors);
							ancestors.RemoveAt(ancestors.Count - 1);
						}
					}
					else
					{
						//this is a simple attribute or field with a singe widget annotation only, load in the field
						PdfField field = CreateField(kidAndFieldSibling, false);
						fields.AssureFieldAdded(field);
					}
				}
			}
		}

		internal static PdfCosDictionary CreateParentFields(PdfCosDictionary field)
		{
			string[] names = field.GetKeyValueAsString("/T", "").Split(new char[] { '.' });
			PdfCosDictionary d = field;
			field[PdfNames.T] = new PdfCosString(names[names.Length - 1]);

			// create parent field (w/o widget) for each next name in sequence Key1.Key2.Key3
			for (int i = names.Length - 2; i >= 0; i--)
			{
				PdfCosDictionaryContainer parent = new PdfCosDictionaryContainer();
				parent[PdfNames.T] = new PdfCosString(names[i]);
				d[PdfNames.Parent] = parent;
				PdfCosArray parendKids = new PdfCosArray();
				parendKids.Add(d);
				parent[PdfNames.Kids] = parendKids;
				d = parent;
			}

			return d;
		}

		internal static PdfField CreateField(PdfCosDictionary fieldDictionary, bool isNew)
		{
			string ft = fieldDictionary.GetKeyValueAsString("/FT", "");
			int ffv = fieldDictionary.GetKeyValueAsInt("/Ff", 0);
			PdfFieldType type = GetFieldType(ft, ffv);
			string name = fieldDictionary.GetKeyValueAsString("/T", "");
			if (name == "")
			{
				Guid guid = System.Guid.NewGuid();
				name = guid.ToString();
			}
			PdfField field = null;
			switch (type)
			{
				case PdfFieldType.TextBox:
					field = new PdfTextBoxField(name, fieldDictionary, isNew);
					break;
				case PdfFieldType.PushButton:
					field = new PdfPushButtonField(name, fieldDictionary, isNew);
					break;
				case PdfFieldType.CheckBox:
					field = new PdfCheckBoxField(name, fieldDictionary, isNew);
					break;
				case PdfFieldType.RadioButton:
					field = new PdfRadioButtonField(name, fieldDictionary, isNew);
					break;
				case PdfFieldType.ComboBox:
					field = new PdfComboBoxField(name, fieldDictionary, isNew);
					break;
				case PdfFieldType.ListBox:
					field = new PdfListBoxField(name, fieldDictionary, isNew);
					break;
				case PdfFieldType.Signature:
					field = new PdfSignatureField(name, fieldDictionary, isNew);
					break;
				case PdfFieldType.Unknown:
					field = new PdfField(name);
					break;
			}

			return field;
		}

		static private PdfFieldType GetFieldType(string fieldType, int flags)
		{
			PdfFieldType result = PdfFieldType.Unknown;
			if (fieldType == "/Tx")
				result = PdfFieldType.TextBox;
			if (fieldType == "/Btn")
			{
				if ((flags & 65536) == 65536)
					result = PdfFieldType.PushButton;
				else
					if ((flags & 32768) != 32768)
						result = PdfFieldType.CheckBox;
					else
						result = PdfFieldType.RadioButton;
			}
			if (fieldType == "/Ch")
			{
				if ((flags & 131072) == 131072)
					result = PdfFieldType.ComboBox;
				else
					result = PdfFieldType.ListBox;
			}
			if (fieldType == "/Sig")
				result = PdfFieldType.Signature;
			return result;
		}
	}
}
