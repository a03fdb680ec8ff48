/*
 * Mirrors an Instances array inside a configuration dictionary as a list of instance objects,
 * resolving each against the shared asset collection. After construction, every insert, replace
 * and removal is applied to both at the same index, and clearing removes the array entry, which
 * later inserts or sets recreate.
 */
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// PdfRichMediaInstanceCollection.
    /// </summary>
    public class PdfRichMediaInstanceCollection : Collection<PdfRichMediaInstance>
    {
        #region Fields

        private PdfRichMediaConfiguration _configuration;

        #endregion Fields

        #region Constructors

        internal PdfRichMediaInstanceCollection(PdfRichMediaConfiguration configuration, PdfRichMediaAssetCollection assets)
        {
            _configuration = configuration;
            PdfCosArray instances = configuration.CosDictionary[PdfNames.Instances] as PdfCosArray;

            // Creating the missing array at once means an untouched configuration gains an empty
            // Instances entry.
            if (instances == null)
            {
                instances = new PdfCosArray();
                configuration.CosDictionary[PdfNames.Instances] = instances;
            }

            int instanceIndex = 0;
            // Non-dictionary entries are skipped and instanceIndex counts only wrapped ones: for
            // dictionary, number, dictionary the items are 0 and 1.
            for (int i = 0; i < instances.Length; i++)
            {
                PdfCosDictionary instance = instances[i] as PdfCosDictionary;
                if (instance != null)
                {
                    PdfRichMediaInstance instanceObject = new PdfRichMediaInstance(instance, assets);
                    // Goes to the base insert so the dictionary is not inserted into the array
                    // again.
                    base.InsertItem(instanceIndex, instanceObject);
                    instanceIndex++;
                }
            }
        }
        #endregion Constructors

        #region Protected Methods

        /// <inheritdoc/>
        protected override void InsertItem(int index, PdfRichMediaInstance newItem)
        {
            // Duplicates are ignored. New dictionaries are placed in the array at the same index
            // as in the collection.
            if (IndexOf(newItem) == -1)
            {
                PdfCosArray instances = _configuration.CosDictionary[PdfNames.Instances] as PdfCosArray;

                // The array is null after ClearItems and is rebuilt here on the next insert.
                if (instances == null)
                {
                    instances = new PdfCosArray();
                    _configuration.CosDictionary[PdfNames.Instances] = instances;
                }

                base.InsertItem(index, newItem);
                instances.Insert(index, newItem.CosDictionary);
            }
        }

        /// <inheritdoc/>
        protected override void SetItem(int index, PdfRichMediaInstance newItem)
        {
            // No duplicate check here: the item replaces slot index in both the list and the
            // array.
            base.SetItem(index, newItem);
            PdfCosArray instances = _configuration.CosDictionary[PdfNames.Instances] as PdfCosArray;

            if (instances == null)
            {
                instances = new PdfCosArray();
                _configuration.CosDictionary[PdfNames.Instances] = instances;
            }

            instances[index] = newItem.CosDictionary;
        }

        /// <inheritdoc/>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            (_configuration.CosDictionary[PdfNames.Instances] as PdfCosArray).RemoveAt(index);
        }

        /// <inheritdoc/>
        protected override void ClearItems()
        {
            // Dropping the entry rather than emptying it means the configuration dictionary has no
            // Instances key until the next insert or set.
            _configuration.CosDictionary[PdfNames.Instances] = null;
            base.ClearItems();
        }
        #endregion Protected Methods
    }
}
