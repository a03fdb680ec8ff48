/*
 * Keeps a list of cross-section wrappers in step with the /SA array of the dictionary passed in.
 * The constructor fills the list from that array. Each insert, replace, remove or clear made
 * through the collection changes the array the same way, creating /SA when it is first needed and
 * nulling it when it empties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents a collection of 3D cross-section.
	/// </summary>
	public class Pdf3DCrossSectionCollection : Collection<Pdf3DCrossSection>
	{
		#region Fields

		private PdfCosDictionary _cosDictionary;

		#endregion

		#region Constructors

		internal Pdf3DCrossSectionCollection(PdfCosDictionary cosDictionary)
		{
            _cosDictionary = cosDictionary;
            
            PdfCosArray rawCrossSections = this._cosDictionary.GetKeyValueAsArray("/SA", null);

            if (rawCrossSections != null)
			{
                for (int i = 0; i < rawCrossSections.Length; i++)
				{
                    PdfCosDictionary sectionCosDictionary = rawCrossSections[i] as PdfCosDictionary;

					// Entries that are not dictionaries are skipped and get no wrapper.
					if (sectionCosDictionary != null)
					{
						Pdf3DCrossSection section = new Pdf3DCrossSection(sectionCosDictionary);
						// Adding through Items skips InsertItem, because that override would find
						// this dictionary already in /SA and drop the item.
						this.Items.Add(section);
					}
				}
			}
		}

		#endregion

		#region Protected methods

		protected override void InsertItem(int index, Pdf3DCrossSection newItem)
		{
            PdfCosArray rawCrossSections = this._cosDictionary.GetKeyValueAsArray("/SA", null);

            if (rawCrossSections == null)
            {
                rawCrossSections = new PdfCosArray();
                this._cosDictionary[PdfNames.SA] = rawCrossSections;
            }

            // A dictionary already in /SA is silently ignored, so a duplicate enters neither list;
            // otherwise both get it at the same index.
            if (rawCrossSections.IndexOf(newItem.CosDictionary) == -1)
            {
                base.InsertItem(index, newItem);
                rawCrossSections.Insert(index, newItem.CosDictionary);
            }
		}

		protected override void SetItem(int index, Pdf3DCrossSection newItem)
		{
            PdfCosArray rawCrossSections = this._cosDictionary.GetKeyValueAsArray("/SA", null);

			if (rawCrossSections == null)
			{
                rawCrossSections = new PdfCosArray();
                this._cosDictionary[PdfNames.SA] = rawCrossSections;
			}

			base.SetItem(index, newItem);

			rawCrossSections[index] = newItem.CosDictionary;
		}

		protected override void RemoveItem(int index)
		{
			// The item is read before the base removal because its array entry is then removed by
			// value, not by index.
			Pdf3DCrossSection removedItem = this[index];

			base.RemoveItem(index);

            PdfCosArray rawCrossSections = this._cosDictionary[PdfNames.SA] as PdfCosArray;

			if (rawCrossSections != null)
			{
                rawCrossSections.Remove(removedItem.CosDictionary);

                // Removing the last entry nulls /SA instead of leaving an empty array; the next
                // insert recreates it.
                if (rawCrossSections.Length == 0)
				{
                    this._cosDictionary[PdfNames.SA] = null;
				}
			}
		}
		
		protected override void ClearItems()
		{
			base.ClearItems();

			// The list and /SA are cleared together, so the dictionary ends up with no
			// cross-section array.
			this._cosDictionary[PdfNames.SA] = null;
		}

		#endregion
	}
}
