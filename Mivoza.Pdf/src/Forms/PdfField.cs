/*
 * Wraps one form field dictionary. Assigning CosDictionary rebuilds the dotted fully qualified
 * name by walking the /Parent links, then reads the /AA JavaScript actions. AddWidgets then builds
 * one typed widget for the merged dictionary or for each /Kids entry, choosing the class from
 * Type, so Type must be set before AddWidgets runs. The value is read and written as a /V string,
 * and subclasses override GetFieldValue and SetFieldValue for other value forms. SeparateWidget
 * and ValidateName serve the collection code that merges fields sharing a name, while
 * FieldNameParts and FieldFlags expose the hierarchy and the /Ff bits.
 */
using System;
using System.Collections.Generic;

using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents acroform field.
    /// </summary>
	public class PdfField
	{
		#region Private fields.

		/// <summary>
		/// The field's own dictionary. When it carries /Subtype /Widget, the field and its only
		/// widget share this one dictionary.
		/// </summary>
		private PdfCosDictionary dictionary;
		private PdfCosDictionary parentDictionary;
        private PdfForm form;
		private PdfFieldWidgetCollection widgets;
		private PdfFieldType type;
		/// <summary>
		/// Fully qualified dotted name: the constructor argument at first, replaced whenever
		/// CosDictionary is assigned.
		/// </summary>
		protected string name;

		/// <summary>
		/// Filled by ReadAction from the /AA entries K, F, V and C; a slot stays null when its
		/// entry is absent or is not a dictionary.
		/// </summary>
		private PdfJavaScriptAction format, keystroke, validate, calculate;

		#endregion Private fields.

		#region Constructors.

		/// <summary>
		/// Starts with type Unknown, an empty widget collection owned by this field and a fresh
		/// container dictionary, which callers normally replace through CosDictionary.
		/// </summary>
		internal PdfField(string aName)
		{
            this.name = aName;
            this.widgets = new PdfFieldWidgetCollection(this);
            this.type = PdfFieldType.Unknown;
			this.dictionary = new PdfCosDictionaryContainer();
		}

		#endregion Constructors.

		#region Private properties.
		internal PdfCosDictionary CosDictionary
		{
			get
			{
				return this.dictionary;
			}
			set
			{
				this.dictionary = value;
                
                // Walks from this dictionary up the /Parent chain, putting each /T in front of the
                // name built so far; for example, parent /T "a" and child /T "b" give "a.b".
                string fieldClassName = "";
				PdfCosDictionary field = this.dictionary;
				bool checkParent = true;

				while (true)
				{
                    string name = field.GetKeyValueAsString("/T", "");
                    // Only the first dictionary is processed without a /T. A later ancestor
                    // without /T ends the walk, so a nameless widget kid under parent "a" gets
                    // "a", since an empty first part adds no dot.
                    if (name == "" && !checkParent) break;

                    if (fieldClassName != "")
                    {
                        fieldClassName = name + "." + fieldClassName;
                    }
                    else
                    {
                        fieldClassName = name;
                    }

                    PdfCosDictionary parent = field[PdfNames.Parent] as PdfCosDictionary;
					checkParent = false;
					// Stops at the root, or at a dictionary whose /Parent is itself, which would
					// otherwise loop forever.
					if (parent == null || parent == field)
					{
						break;
					}
					field = parent;
				}
                this.name = fieldClassName;
                // ReadAction reads through the CosDictionary getter, so it has to run after the
                // new dictionary is stored.
                ReadAction();
			}
		}

		internal PdfCosDictionary ParentCosDictionary
		{
			get
			{
				return this.parentDictionary;
			}
			set
			{
				this.parentDictionary = value;
			}
		}

        /// <summary>
        /// Returns the chain of dictionaries with the top ancestor first and this one last. An
        /// ancestor holding a /Fields array ends the walk and is not added.
        /// </summary>
        internal List<PdfCosDictionary> FieldNameParts
        {
            get
            {
                List<PdfCosDictionary> names = new List<PdfCosDictionary>();

                names.Add(this.dictionary);

                PdfCosDictionary field = this.dictionary;

                while (true)
                {
                    PdfCosDictionary parentField = field[PdfNames.Parent] as PdfCosDictionary;
                    if (parentField == null)
                    {
                        break;
                    }
                    field = parentField;

                    if (field[PdfNames.Fields] is PdfCosArray)
                    {
                        break;
                    }
                    // Inserting at index 0 keeps the order from the top ancestor down to this
                    // field.
                    names.Insert(0, field);
                }
                return names;
            }   
        }

        /// <summary>
        /// Raw /Ff flag bits, or 0 when /Ff is absent.
        /// </summary>
        internal int FieldFlags
        {
            get
            {
                return this.dictionary.GetKeyValueAsInt("/Ff", 0);
            }
        }
		#endregion Private properties.

        /// <summary>
        /// Gets the document form.
        /// </summary>
        public PdfForm Form
        {
            get
            {
                return this.form;
            }

            internal set
            {
                this.form = value;
            }
        }
		#region Public properties.
		/// <summary>
		/// Gets widgets collection.
		/// </summary>
		public PdfFieldWidgetCollection Widgets
		{
			get
			{
				return this.widgets;
			}
		}
		/// <summary>
		/// Gets field type.
		/// </summary>
		public PdfFieldType Type
		{
			get
			{
				return this.type;
			}
			internal set
			{
				this.type = value;
			}
		}
		/// <summary>
		/// Gets field fully qualified name.
		/// </summary>
		public string Name
		{
			get
			{
				return this.name;
			}
		}
		/// <summary>
		/// Gets or sets field value.
		/// </summary>
		public object Value
		{
			get
			{
				return GetFieldValue();
			}
			set
			{
				SetFieldValue(value);
			}
		}
		/// <summary>
		/// Gets the field's alternate name.
		/// </summary>
		public virtual string AlternateName
		{
			get
			{
				return dictionary.GetKeyValueAsString("/TU", null);
			}
		}
		/// <summary>
		/// Gets the field's mapping name.
		/// </summary>
		public string MappingName
		{
			get
			{
				return dictionary.GetKeyValueAsString("/TM", null);
			}
		}
		/// <summary>
		/// Returns indication whether the field is read-only.
		/// </summary>
		public bool ReadOnly
		{
			get
			{
				// Bit value 1 of /Ff is the read-only flag; for example, /Ff 3 gives true and /Ff
				// 2 gives false.
				return (FieldFlags & 1) == 1;
			}
		}

		#endregion Public properties.
		#region Virtual methods

		protected virtual object GetFieldValue()
		{
			// The base field exposes /V as a string, which is empty when /V is missing.
			return dictionary.GetKeyValueAsString("/V", "");
		}

		protected virtual void SetFieldValue(object value)
		{
			// Writes /V only when the new value differs from the current Value; a null value is
			// stored as an empty string.
			if (value != Value)
			{
				string stringValue = value != null ? value.ToString() : "";

				dictionary[PdfNames.V] = new PdfCosString(stringValue);
			}
		}

		#endregion
		#region Private methods
		/// <summary>
		/// Runs only when the field and its single widget share one dictionary; the merged
		/// dictionary is split and the widget is moved to the part SeparateWidget returns.
		/// </summary>
		internal void SeparateWidget()
		{
			if (dictionary.GetKeyValueAsString("/Subtype", "") == "/Widget")
			{
				// Records where the widget sits in its page's annotation list before the split, so
				// the split-off dictionary can replace the old entry at the same index in /Annots.
				int position = -1;
				if (widgets[0].Page != null)
				{
					if (widgets[0].Page.Annotations != null)
					{
						position = widgets[0].Page.Annotations.IndexOf(widgets[0]);
					}
				}
				PdfCosDictionary mergedField = FormFieldHelper.SeparateWidget(dictionary);
				// A null result leaves the widget's dictionary and the page's /Annots as they
				// were.
				if (mergedField != null)
				{
					widgets[0].AnnotationDictionary = mergedField;
					if (position != -1)
					{
						(widgets[0].Page.ContentStreamContainer[PdfNames.Annots] as PdfCosArray)[position] = mergedField;
					}
				}
			}
		}
		/// <summary>
		/// Throws for a null or empty name and for any empty or whitespace-only segment between
		/// dots; for example, "a..b" and "a. .b" throw, while "a.b" passes. Nothing is stored.
		/// </summary>
		internal void ValidateName(string aName)
		{
			if (string.IsNullOrEmpty(aName))
			{
				throw new ArgumentNullException("name", "Name cannot be null or empty.");
			}
			string[] parts = aName.Split('.');
			foreach (string part in parts)
			{
				if (part.Trim() == "")
				{
					throw new ArgumentException("Invalid field name \"" + aName + "\". Empty string is not allowed between dots (.)", "name");
				}
			}
		}

		/// <summary>
		/// A merged dictionary becomes a single widget. Otherwise each /Kids entry becomes one
		/// widget, and a field without /Kids gets no widgets.
		/// </summary>
		internal void AddWidgets()
		{
			PdfFieldWidget widget;

			if (dictionary.GetKeyValueAsString("/Subtype", "") == "/Widget")
			{
				widget = CreateWidget(dictionary);
				widgets.Add(widget);
			}
			else
			{
				PdfCosArray kids = dictionary[PdfNames.Kids] as PdfCosArray;
				if (kids != null)
				{
					for (int i = 0, count = kids.Length; i < count; i++)
					{
						PdfCosDictionary widgetDictionary = kids[i] as PdfCosDictionary;
						widget = CreateWidget(widgetDictionary);
						widgets.Add(widget);
					}
				}
			}
		}

		/// <summary>
		/// Picks the widget subclass that matches Type; for a type value not listed here the result
		/// is null.
		/// </summary>
		private PdfFieldWidget CreateWidget(PdfCosDictionary fieldDictionary)
		{
			PdfFieldWidget item = null;

			switch (this.type)
			{
                case PdfFieldType.TextBox:
					item = new PdfTextBoxWidget(fieldDictionary);
					break;
                case PdfFieldType.PushButton:
					item = new PdfPushButtonWidget(fieldDictionary); 
					break;
                case PdfFieldType.CheckBox:
					item = new PdfCheckBoxWidget(fieldDictionary);
					break;
                case PdfFieldType.RadioButton:
					item = new PdfRadioButtonWidget(fieldDictionary);
					break;
                case PdfFieldType.ComboBox:
					item = new PdfComboBoxWidget(fieldDictionary);
					break;
                case PdfFieldType.ListBox:
					item = new PdfListBoxWidget(fieldDictionary);
					break;
                case PdfFieldType.Signature:
					item = new PdfSignatureWidget(fieldDictionary);
					break;
                case PdfFieldType.Unknown:
					item = new PdfFieldWidget(fieldDictionary);
					break;
			}

			return item;
		}
		private void ReadAction()
		{
			// Each of the four triggers is read only when its entry is a dictionary; a missing
			// entry leaves its slot unchanged.
			PdfCosDictionary addActionDictionary = CosDictionary[PdfNames.AA] as PdfCosDictionary;
			if (addActionDictionary != null)
			{
				PdfCosDictionary keystrokeDict = addActionDictionary[PdfNames.K] as PdfCosDictionary;
				if (keystrokeDict != null)
				{
					keystroke = new PdfJavaScriptAction(keystrokeDict);
				}
				PdfCosDictionary formatDict = addActionDictionary[PdfNames.F] as PdfCosDictionary;
				if (formatDict != null)
				{
					format = new PdfJavaScriptAction(formatDict);
				}
				PdfCosDictionary validateDict = addActionDictionary[PdfNames.V] as PdfCosDictionary;
				if (validateDict != null)
				{
					validate = new PdfJavaScriptAction(validateDict);
				}
				PdfCosDictionary calculateDict = addActionDictionary[PdfNames.C] as PdfCosDictionary;
				if (calculateDict != null)
				{
					calculate = new PdfJavaScriptAction(calculateDict);
				}
			}
		}
		#endregion
	}
}
