/*
 * Keeps a list of node wrappers in step with the /NA array of the dictionary passed in. The
 * constructor loads the array, and each later insert, replace, remove or clear changes both the
 * list and the array. /NA is created on the first insert or replace and nulled when it empties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents a collection of 3D nodes.
	/// </summary>
	public class Pdf3DNodeCollection : Collection<Pdf3DNode>
	{
		#region Fields

		private PdfCosDictionary _cosDictionary;

		#endregion

		#region Constructors

		internal Pdf3DNodeCollection(PdfCosDictionary cosDictionary)
		{
            _cosDictionary = cosDictionary;
            
            PdfCosArray rawNodes = this._cosDictionary.GetKeyValueAsArray("/NA", null);

			if (rawNodes != null)
			{
                for (int i = 0; i < rawNodes.Length; i++)
				{
                    PdfCosDictionary nodeCosDictionary = rawNodes[i] as PdfCosDictionary;

					// Non-dictionary entries in /NA are skipped and get no wrapper.
					if (nodeCosDictionary != null)
					{
						Pdf3DNode node = new Pdf3DNode(nodeCosDictionary);
						// Items.Add bypasses InsertItem, whose duplicate check would reject a
						// dictionary that is already in /NA.
						this.Items.Add(node);
					}
				}
			}
		}

		#endregion

		#region Protected methods

		protected override void InsertItem(int index, Pdf3DNode newItem)
		{
            PdfCosArray rawNodes = this._cosDictionary.GetKeyValueAsArray("/NA", null);

			if (rawNodes == null)
			{
                rawNodes = new PdfCosArray();
                this._cosDictionary[PdfNames.NA] = rawNodes;
			}

			// Inserting a node whose dictionary is already present does nothing, with no error.
			if (rawNodes.IndexOf(newItem.CosDictionary) == -1)
			{
				base.InsertItem(index, newItem);
				rawNodes.Insert(index, newItem.CosDictionary);
			}
		}

		protected override void SetItem(int index, Pdf3DNode newItem)
		{
            PdfCosArray rawNodes = this._cosDictionary.GetKeyValueAsArray("/NA", null);

			if (rawNodes == null)
			{
                rawNodes = new PdfCosArray();
                this._cosDictionary[PdfNames.NA] = rawNodes;
			}

			base.SetItem(index, newItem);
			
			rawNodes[index] = newItem.CosDictionary;
		}

		protected override void RemoveItem(int index)
		{
			// Captured first because the array entry is removed by matching this dictionary after
			// the list removal.
			Pdf3DNode removedItem = this[index];

			base.RemoveItem(index);

            PdfCosArray rawNodes = this._cosDictionary.GetKeyValueAsArray("/NA", null);

			if (rawNodes != null)
			{
				rawNodes.Remove(removedItem.CosDictionary);

                // An emptied array is dropped by nulling /NA.
                if (rawNodes.Length == 0)
				{
                    this._cosDictionary[PdfNames.NA] = null;
				}
			}
		}
		
		protected override void ClearItems()
		{
			base.ClearItems();

            this._cosDictionary[PdfNames.NA] = null;
		}

		#endregion
	}
}
