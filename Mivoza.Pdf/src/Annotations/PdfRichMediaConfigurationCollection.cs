/*
 * Mirrors a Configurations array in a content dictionary as a list of configuration objects. The
 * constructor wraps each dictionary entry, and the overrides then keep array and list at the same
 * indices. Clearing removes the array entry, so insert and set recreate it on demand.
 */
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// PdfRichMediaConfigurationCollection.
    /// </summary>
    public class PdfRichMediaConfigurationCollection : Collection<PdfRichMediaConfiguration>
    {
        #region Fields

        private PdfRichMediaContent _content;

        #endregion Fields

        #region Constructors

        internal PdfRichMediaConfigurationCollection(PdfRichMediaContent content, PdfRichMediaAssetCollection assets)
        {
            _content = content;
            PdfCosArray configurations = content.CosDictionary[PdfNames.Configurations] as PdfCosArray;

            // A missing array is created and stored up front, so an untouched content dictionary
            // gains an empty Configurations entry.
            if (configurations == null)
            {
                configurations = new PdfCosArray();
                content.CosDictionary[PdfNames.Configurations] = configurations;
            }

            int configurationIndex = 0;
            // configurationIndex counts only the wrapped entries: for an array of dictionary,
            // number, dictionary the items get indices 0 and 1.
            for (int i = 0; i < configurations.Length; i++)
            {
                PdfCosDictionary configuration = configurations[i] as PdfCosDictionary;
                if (configuration != null)
                {
                    PdfRichMediaConfiguration configurationObject = new PdfRichMediaConfiguration(configuration, assets);
                    // The base insert adds the item without writing it into the array a second
                    // time.
                    base.InsertItem(configurationIndex, configurationObject);
                    configurationIndex++;
                }
            }
        }

        #endregion Constructors

        #region Protected Methods

        /// <inheritdoc/>
        protected override void InsertItem(int index, PdfRichMediaConfiguration newItem)
        {
            // A configuration already in the collection is ignored. The dictionary is placed at the
            // same index in the array, so array order follows collection order.
            if (IndexOf(newItem) == -1)
            {
                PdfCosArray configurations = _content.CosDictionary[PdfNames.Configurations] as PdfCosArray;

                // The array can be null here after ClearItems, which removes the entry; the next
                // insert starts a new one.
                if (configurations == null)
                {
                    configurations = new PdfCosArray();
                    _content.CosDictionary[PdfNames.Configurations] = configurations;
                }

                base.InsertItem(index, newItem);
                configurations.Insert(index, newItem.CosDictionary);
            }
        }

        /// <inheritdoc/>
        protected override void SetItem(int index, PdfRichMediaConfiguration newItem)
        {
            base.SetItem(index, newItem);
            PdfCosArray configurations = _content.CosDictionary[PdfNames.Configurations] as PdfCosArray;

            if (configurations == null)
            {
                configurations = new PdfCosArray();
                _content.CosDictionary[PdfNames.Configurations] = configurations;
            }

            // Replaces the array slot at the same index; unlike insert, no duplicate check is
            // made.
            configurations[index] = newItem.CosDictionary;
        }

        /// <inheritdoc/>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            (_content.CosDictionary[PdfNames.Configurations] as PdfCosArray).RemoveAt(index);
        }

        /// <inheritdoc/>
        protected override void ClearItems()
        {
            // Setting the entry to null drops the whole array instead of emptying it; InsertItem
            // and SetItem recreate it.
            _content.CosDictionary[PdfNames.Configurations] = null;
            base.ClearItems();
        }
        #endregion Protected Methods
    }
}
