using System;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Graphics.OptionalContent
{
    /// <summary>
    /// Represents optional content group collection.
    /// </summary>
    public class PdfOptionalContentGroupCollection : Collection<PdfOptionalContentGroup>
    {
        /// <summary>
        /// The collection stays read-only until internal code sets AllowModification. Removal
        /// always throws, whatever this flag holds.
        /// </summary>
        bool _allowModification;

        internal PdfOptionalContentGroupCollection()
        {
            _allowModification = false;
        }

        internal bool AllowModification
        {
            set
            {
                _allowModification = value;
            }
        }

        /// <summary>
        /// Inserts the specified optional content group into the collection at the specified index.
        /// </summary>
        /// <param name="index">The index at which item should be inserted.</param>
        /// <param name="item">The item to insert.</param>
        protected override void InsertItem(int index, PdfOptionalContentGroup item)
        {
            // Adding an item outside internal code throws NotSupportedException.
            if (!_allowModification)
                throw new NotSupportedException("Optional content groups cannot be inserted in the collection.");
            base.InsertItem(index, item);
        }

        /// <summary>
        /// Replaces the element at the specified index.
        /// </summary>
        /// <param name="index">The index at which item should be replaced.</param>
        /// <param name="item">The new value.</param>
        protected override void SetItem(int index, PdfOptionalContentGroup item)
        {
            if (!_allowModification)
                throw new NotSupportedException("Optional content groups cannot be inserted in the collection.");
            base.SetItem(index, item);
        }

        /// <summary>
        /// Removes all optional content groups from the collection.
        /// </summary>
        protected override void ClearItems()
        {
            // Clearing is never allowed, which keeps the collection's groups in place.
            throw new NotSupportedException("Optional content groups cannot be removed.");
        }

        /// <summary>
        /// Removes the optional content group at the specified index from the collection.
        /// </summary>
        /// <param name="index">The index at which item should be removed.</param>
        protected override void RemoveItem(int index)
        {
            throw new NotSupportedException("Optional content groups cannot be removed.");
        }
    }
}
