/*
 * Keeps the selection state of a list or combo box field in step with its COS dictionary. The /Opt
 * array backs Items through PdfListItemCollection. The selection is held both in the
 * selectedIndex/selectedIndexes fields and in the /I and /V entries. PopulateField fills the items
 * and selection from an existing dictionary, with item write-back to /Opt switched off while it
 * runs. Later changes go through SelectedIndex, SelectedIndexes, SelectedValue or SetFieldValue,
 * which update the fields and dictionary entries and then rebuild every widget appearance.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// List or Combo box field.
	/// </summary>
	public abstract class PdfListField : PdfField
	{
		#region private and internal fields

		/// <summary>
		/// Indicates whether value is unlisted value.
		/// </summary>
		protected bool isUnlistedValue;

		/// <summary>
		/// Indicated whether field allows editing. (combo box only)
		/// </summary>
		protected bool edit;

		/// <summary>
		/// Holds list of current items in current window.
		/// </summary>
		internal PdfListItemCollection items;

		/// <summary>
		/// Holds selected item.
		/// </summary>
		protected int selectedIndex;

		/// <summary>
		/// Holds selected indexes.
		/// </summary>
		protected int[] selectedIndexes;

		#endregion

		#region constructors

		internal PdfListField(string name) : base(name)
		{
			edit = false;
			isUnlistedValue = false;
			items = new PdfListItemCollection(this);
			// -1 means no selection and is paired with a null selectedIndexes; the setters below
			// restore that pair whenever nothing valid is chosen.
			selectedIndex = -1;
			selectedIndexes = null;
		}

		#endregion

		#region public properties

		/// <summary>
		/// Gets list items.
		/// </summary>
		public PdfListItemCollection Items
		{
			get
			{
				return items;
			}
		}

		#endregion

		#region protected And Private Properties
		/// <summary>
		/// Sets SelectedIndex.
		/// </summary>
		private int SelectedIndexInternal
		{
			set
			{
				// Assigning the current index again does nothing, so neither the base value nor
				// any appearance is rewritten.
				if (selectedIndex != value)
				{
					selectedIndex = value;
					// Any multi-selection collapses to the one index, or to null for -1.
					selectedIndexes = (value != -1) ? new int[] { value } : null;
					// explicitly set SelectedFormField.Value
					base.SetFieldValue(selectedIndex != -1 ? SelectedItem.Value : null);
					// update field widgets appearance
					for (int i = 0; i < Widgets.Count; i++)
					{
						Widgets[i].CreateAppearance();
					}
				}
			}
		}
		#endregion

		#region public properties

		/// <summary>
		/// Gets or sets first selected index.
		/// </summary>
		public int SelectedIndex
		{
			get
			{
				return selectedIndex;
			}
			set
			{
				// -1 is the only value below zero allowed and clears the selection; with 3 items,
				// 0 to 2 select and 3 throws.
				if ((value < -1) || (value >= items.Count))
				{
					throw new ArgumentOutOfRangeException("SelectedIndex", "SelectedIndex can not be lower than -1 or greater than or equal to Items.Count");
				}
				isUnlistedValue = false;
				SelectedIndexInternal = value;
				// /I is written after the fields change: a one-element array holding the new
				// index, or null for -1, which clears the entry.
				PdfCosArray cosArray = null;
				if (this.selectedIndex >= 0)
				{
					cosArray = new PdfCosArray(new double[] { this.selectedIndex });
				}
				CosDictionary[PdfNames.I] = cosArray;
			}
		}

		/// <summary>
		/// Gets or sets indexes of selected items.
		/// </summary>
		public int[] SelectedIndexes
		{
			get
			{
				return selectedIndexes;
			}
			set
			{
				isUnlistedValue = false;

				PdfCosArray I = null;
				PdfCosArray V = null;

				var tempSelected = new List<int>();
				if (value != null)
				{
					// Sorts the caller's array in place, so /I and selectedIndexes come out
					// ascending; duplicates are not removed.
					Array.Sort(value);

					I = new PdfCosArray();
					V = new PdfCosArray();

					// Out-of-range entries are dropped; e.g. with 3 items, {2, -1, 0, 5} sorts to
					// {-1, 0, 2, 5} and yields /I [0 2], /V with the export values of items 0 and
					// 2, and SelectedIndex 0.
					for (int i = 0; i < value.Length; i++)
					{
						if (value[i] >= 0)
						{
							// only valid indices and values
							if (value[i] < items.Count)
							{
								I.Add(new PdfCosNumber(value[i]));
								V.Add(new PdfCosString(items[value[i]].Value));

								tempSelected.Add(value[i]);
							}
						}
					}

					// When no index was in range the arrays are empty; they become null so /I and
					// /V are cleared rather than stored empty.
					if (I.Length == 0)
					{
						I = null;
					}

					if (V.Length == 0)
					{
						V = null;
					}
				}

				if (tempSelected.Count > 0)
				{
					this.selectedIndex = tempSelected[0];
					this.selectedIndexes = tempSelected.ToArray();
				}
				else
				{
					selectedIndex = -1;
					selectedIndexes = null;
				}

				// /V is written as an array of export values even for a single choice, and base
				// SetFieldValue is not called on this path.
				CosDictionary[PdfNames.I] = I;
				CosDictionary[PdfNames.V] = V;

				// update field widgets appearance
				for (int i = 0; i < Widgets.Count; i++)
				{
					Widgets[i].CreateAppearance();
				}
			}
		}

		/// <summary>
		/// Gets selected item.
		/// </summary>
		public PdfListItem SelectedItem
		{
			get
			{
				if (selectedIndex == -1)
				{
					return null;
				}
				return items[selectedIndex];
			}
		}

		/// <summary>
		/// Sets selected value (export value).
		/// </summary>
		internal string SelectedValue
		{
			set
			{
				// A read-only field ignores the assignment.
				if (!ReadOnly)
				{
					if (value == null)
					{
						isUnlistedValue = false;

						SelectedIndexInternal = -1;
						return;
					}

					bool found = false;

					// The match on export value is exact; the first matching item is chosen
					// through the SelectedIndex setter, which also writes /I.
					for (int i = 0; i < items.Count; i++)
					{
						if (items[i].Value == value)
						{
							SelectedIndex = i;
							found = true;
							break;
						}
					}

					if (!found)
					{
						// The selection and its /I entry are cleared first, so clearing cannot wipe
						// the value stored below.
						SelectedIndex = -1;
						// A non-editable field just ends up with no selection.
						if (edit)
						{
							isUnlistedValue = true;
							base.SetFieldValue(value);
						}
						return;
					}
				}
			}
		}

		#endregion

		#region internal methods

		/// <summary>
		/// Reads current field items from xref table.
		/// </summary>
		protected internal void PopulateField()
		{
			// isSingle stays true only when /V is a string and no /I array exists; the selection
			// is then found by matching that string.
			var isSingle = true;
			var singleValue = (string)null;

			var vCollection = new List<string>();
			var selectedIndexesList = new List<int>();
			var allSelectedIndexesList = new List<int>();

			var cosString = CosDictionary[PdfNames.V] as PdfCosString;
			if (cosString != null)
			{
				singleValue = cosString.Value;
				vCollection.Add(singleValue);
			}
			var cosArray = CosDictionary[PdfNames.V] as PdfCosArray;
			if (cosArray != null)
			{
				isSingle = false;

				for (int i = 0; i < cosArray.Length; i++)
				{
					cosString = cosArray[i] as PdfCosString;
					if (cosString != null)
					{
						vCollection.Add(cosString.Value);
					}
				}
			}

			PdfCosArray I = CosDictionary[PdfNames.I] as PdfCosArray;
			if (I != null)
			{
				isSingle = false;
				selectedIndexesList.AddRange(I.ToIntArray());
			}

			// /I is used only when it has as many entries as /V gave strings; otherwise selection
			// falls back to matching /V values, e.g. /V [(a) (b)] with /I [1] drops /I.
			if (selectedIndexesList.Count != vCollection.Count)
			{
				selectedIndexesList.Clear();
			}

			edit = (FieldFlags & 0x40000) == 0x40000; // Edit flag, bit 19 of /Ff
			// While loading, items.Add does not write back into the /Opt array being read here.
			items.IsLoading = true;

			var arrayOptions = CosDictionary[PdfNames.Opt] as PdfCosArray;
			if (arrayOptions != null)
			{
				for (var i = 0; i < arrayOptions.Length; i++)
				{
					var item = (PdfListItem)null;
					var node = arrayOptions.GetElement(i) as PdfCosArray;
					if (node != null)
					{
						var cosExportValue = (string)null;
						var cosDefaultValue = (string)null;
						var exportValue = node.GetElement(0) as PdfCosString;
						if (exportValue != null)
						{
							cosExportValue = exportValue.Value;
						}
						var defaultValue = node.GetElement(1) as PdfCosString;
						if (defaultValue != null)
						{
							cosDefaultValue = defaultValue.Value;
						}
						// An /Opt pair is read as [export, display]; if one element is not a
						// string the other serves for both, and the entry is skipped when neither
						// is.
						if (cosExportValue == null)
						{
							cosExportValue = cosDefaultValue;
						}
						if (cosDefaultValue == null)
						{
							cosDefaultValue = cosExportValue;
						}
						if ((cosExportValue != null) && (cosDefaultValue != null))
						{
							item = new PdfListItem(cosDefaultValue, cosExportValue);
						}
					}
					else
					{
						var value = arrayOptions.GetElement(i) as PdfCosString;
						if (value != null)
						{
							item = new PdfListItem(value.Value, value.Value);
							var temp = new PdfCosArray();
							temp.Add(new PdfCosString(value.Value));
							temp.Add(new PdfCosString(value.Value));
							// A plain string entry is replaced in /Opt by a two-element array of
							// that string, so later collection edits find pairs at every index.
							arrayOptions[i] = temp;
						}
					}
					if (item != null)
					{
						items.Add(item);
					}
				}
			}

			for (var i = 0; i < items.Count; i++)
			{
				if (isSingle)
				{
					// Each matching item overwrites selectedIndex, so with duplicate export values
					// the last one wins; selectedIndexes is not set in this case.
					if (items[i].Value == singleValue)
					{
						selectedIndex = i;
						continue;
					}
				}
				// With a usable /I the listed indexes are selected; without one, every item whose
				// export value appears in /V is.
				if (selectedIndexesList.Contains(i))
				{
					allSelectedIndexesList.Add(i);
				}
				else if (vCollection.Contains(items[i].Value) && (selectedIndexesList.Count == 0))
				{
					allSelectedIndexesList.Add(i);
				}
			}

			// If nothing matched, the fields keep their previous values.
			if (allSelectedIndexesList.Count > 0)
			{
				this.selectedIndex = allSelectedIndexesList[0];
				selectedIndexes = allSelectedIndexesList.ToArray();
			}
			items.IsLoading = false;
		}

		protected override void SetFieldValue(Object value)
		{
			// null clears the selection through SelectedIndex, which also removes /I.
			if (value == null)
			{
				SelectedIndex = -1;
				selectedIndexes = null;
				return;
			}
			// An int goes straight to SelectedIndexInternal, so it is neither range-checked nor
			// written to /I; an int[] follows the SelectedIndexes rules, and anything else is
			// matched as text.
			if (value is int)
			{
				SelectedIndexInternal = (int)value;
				return;
			}
			if (value is int[])
			{
				SelectedIndexes = (int[])value;
				return;
			}
			SelectedValue = value.ToString();
		}
		#endregion

	}
}
