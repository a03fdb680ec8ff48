/*
 * A single process-wide instance over a static thread-safe dictionary that maps each key (project
 * id plus type) to its metadata. Items exposes the dictionary itself as an IDictionary, so callers
 * can read and change it directly.
 */
using System.Collections.Generic;

namespace VelnoVel.Core.Validations
{
    public class ValidationMetadataStore
    {
        private static readonly ValidationMetadataStore _instance;

        /// <summary>
        /// Static, so every caller shares one container no matter how the instance is reached.
        /// </summary>
        private static readonly ThreadSafeDictionary<ValidationMetaDataItemKey, ValidationMetadataItem> _metadataContainer =
            new ThreadSafeDictionary<ValidationMetaDataItemKey, ValidationMetadataItem>();

        /// <summary>
        /// The static constructor creates the one instance, and the private constructor blocks any
        /// others.
        /// </summary>
        static ValidationMetadataStore()
        {
            _instance = new ValidationMetadataStore();
        }

        private ValidationMetadataStore()
        {
        }

        public static ValidationMetadataStore Instance
        {
            get { return _instance; }
        }

        public IDictionary<ValidationMetaDataItemKey, ValidationMetadataItem> Items
        {
            get { return _metadataContainer; }
        }

        public void Add(ValidationMetaDataItemKey key, ValidationMetadataItem metadataItem)
        {
            _metadataContainer.Add(key, metadataItem);
        }

        public bool TryGet(ValidationMetaDataItemKey key, out ValidationMetadataItem metadataItem)
        {
            // Keys match by project id and type, so a new key equal in both parts finds stored
            // metadata.
            return _metadataContainer.TryGetValue(key, out metadataItem);
        }
    }
}
