/*
 * Keeps a list of rich media assets in step with a Names array holding flat pairs of name and file
 * specification dictionary. Reading an existing dictionary fills the list without editing the
 * array; inserts, replacements, removals and clears then edit both, using twice the item index.
 */
using Mivoza.Pdf.NetStandard;
using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// PdfRichMediaAssetCollection.
    /// </summary>
    public class PdfRichMediaAssetCollection : Collection<PdfRichMediaAsset>
    {
        #region Fields

        private PdfCosDictionary _assets;

        #endregion Fields

        #region Constructors

        internal PdfRichMediaAssetCollection()
        {
            _assets = new PdfCosDictionaryContainer();
            _assets[PdfNames.Names] = new PdfCosArray();
        }

        internal PdfRichMediaAssetCollection(PdfCosDictionary assets)
        {
            _assets = assets;
            // A missing Names array is created and stored, so the overrides below can rely on
            // finding it.
            PdfCosArray nameArray = assets[PdfNames.Names] as PdfCosArray;

            if (nameArray == null)
            {
                nameArray = new PdfCosArray();
                assets[PdfNames.Names] = nameArray;
            }
            int index = 0;
            // Reads whole pairs only: with seven entries, Length / 2 is 3, so entries 0 to 5 are
            // read. Pairs with a non-string key or a non-dictionary value are skipped.
            for (int i = 0; i < nameArray.Length / 2; i++)
            {
                PdfCosString format = nameArray[2 * i] as PdfCosString;
                if (format != null)
                {
                    PdfCosDictionary file = nameArray[2 * i + 1] as PdfCosDictionary;
                    if (file != null)
                    {
                        PdfRichMediaAsset asset = new PdfRichMediaAsset(format.Value, file);
                        // The base insert keeps the override from adding the pair to the array
                        // again.
                        base.InsertItem(index++, asset);
                    }
                }
            }
        }
        #endregion Constructors

        #region Internal Properties

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return _assets;
            }
        }
        #endregion Internal Properties

        #region Protected Methods

        /// <inheritdoc/>
        protected override void InsertItem(int index, PdfRichMediaAsset newItem)
        {
            PdfCosArray assets = _assets[PdfNames.Names] as PdfCosArray;
            // A file specification dictionary already in the array is dropped silently; otherwise
            // index 1 puts the name at position 2 and the dictionary at 3.
            if (assets.IndexOf(newItem.FileSpecification.FilespecificationDictionary) == -1)
            {
                assets.Insert(2 * index, new PdfCosString(newItem.AssetName));
                assets.Insert(2 * index + 1, newItem.FileSpecification.FilespecificationDictionary);
                base.InsertItem(index, newItem);
            }
        }

        /// <inheritdoc/>
        protected override void SetItem(int index, PdfRichMediaAsset newItem)
        {
            PdfCosArray assets = _assets[PdfNames.Names] as PdfCosArray;
            if (assets.IndexOf(newItem.FileSpecification.FilespecificationDictionary) == -1)
            {
                assets[2 * index] = new PdfCosString(newItem.AssetName);
                assets[2 * index + 1] = newItem.FileSpecification.FilespecificationDictionary;
                base.SetItem(index, newItem);
            }
        }

        /// <inheritdoc/>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            PdfCosArray assets = _assets[PdfNames.Names] as PdfCosArray;
            // Removing 2 * index + 1 first keeps the name at 2 * index in place; for index 1,
            // entry 3 goes, then entry 2.
            assets.RemoveAt(2 * index + 1);
            assets.RemoveAt(2 * index);
        }

        /// <inheritdoc/>
        protected override void ClearItems()
        {
            (_assets[PdfNames.Names] as PdfCosArray).Clear();
            base.ClearItems();
        }
        #endregion Protected Methods
    }
}
