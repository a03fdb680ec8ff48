/*
 * Registers metadata types, optionally against an explicit target type, and feeds them into the
 * process-wide ValidationMetadataStore. Each registration is recorded as a (metadata, target) pair
 * in a list guarded by a ReaderWriterLockSlim. A pair is checked under an upgradeable read lock,
 * and AddValidationMetadata runs under the write lock only when the pair is new, so repeated
 * registrations do nothing. AddValidationMetadata also registers the resolved key type on its own,
 * then creates or extends that type's entry in the store.
 */
namespace VelnoVel.Core.Validations
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    /// Used to assign metadata types to a type.  This works similar to .NET's mvc model and metadata classes.
    /// </summary>
    public static class ValidationMap
    {
        #region private
        private static readonly List<ValidationMapItem> _mappings = new List<ValidationMapItem>();
        private static readonly ReaderWriterLockSlim _mappingsLock = new ReaderWriterLockSlim();
    
        
        private static ValidationMetadataStore MetadataStore
        {
	        get {return ValidationMetadataStore.Instance;}
        }
        #endregion
        #region public
        public static void Add(IValidationMap validationMap)
        {
            // Each type the map enumerates is registered as metadata without an explicit target.
            foreach (var type in validationMap)
                Add(type, null);
        }

        public static void Add<T>()
        {
            Add(typeof(T), null);
        }

        public static void Add<T, TTarget>()
        {
            Add(typeof(T), typeof(TTarget));
        }

        public static void Add(Type metadataType, Type targetType = null)
        {
            Check.ArgumentNotNull(metadataType, "metadataType");
            var map = new ValidationMapItem(metadataType, targetType);
            // The upgradeable read lets the Contains check and the later write happen without
            // another thread adding the same pair in between.
            using (new ReadUpgradeableLock(_mappingsLock))
                if (!_mappings.Contains(map))
                {
                    _mappingsLock.EnterWriteLock();
                    try
                    {
                        AddValidationMetadata(map);
                    }
                    finally
                    {
                        _mappingsLock.ExitWriteLock();
                    }
                    
                }
        }

        public static bool Contains(Type metadataType, Type targetType = null)
        {
            var map = new ValidationMapItem(metadataType, targetType);
            using (new ReadLock(_mappingsLock))
                return _mappings.Contains(map);
        }
        #endregion

        private static void AddValidationMetadata(ValidationMapItem mapItem)
        {
            // The pair is recorded before recursing, so the recursion stops once the key type's
            // own pair is already in the list.
            _mappings.Add(mapItem);
            ValidationMetaDataItemKey metaDataKey;
            // Without an explicit target the key is derived from the metadata type by the factory;
            // with one, the key is built from the target type directly.
            if (mapItem.Target == null)
                metaDataKey = ValidationMetadataFactory.CreateMetadataKey(mapItem.MetaData);
            else
                metaDataKey = new ValidationMetaDataItemKey(mapItem.Target);

            // Also registers the key type itself as metadata with no target, so it is processed
            // once in its own right.
            var baseMap = new ValidationMapItem(metaDataKey.Type, null);
            if (!_mappings.Contains(baseMap))
                AddValidationMetadata(baseMap);
            
            ValidationMetadataItem item;
            // The first registration for a key creates its store entry, and later ones merge the
            // new metadata into the existing item.
            if (!MetadataStore.TryGet(metaDataKey, out item))
                MetadataStore.Add(metaDataKey, ValidationMetadataFactory.Create(metaDataKey, mapItem.MetaData));
            else
                ValidationMetadataFactory.Add(metaDataKey, mapItem.MetaData, item);
        }

        #region private classes
        private class ValidationMapItem : IEquatable<ValidationMapItem>
        {
            public ValidationMapItem(Type metaData, Type target)
            {
                MetaData = metaData;
                Target = target;
            }

            public bool Equals(ValidationMapItem other)
            {
                // List.Contains uses this IEquatable implementation, so two pairs match only when
                // both the metadata type and the target type are the same.
                return MetaData == other.MetaData && Target == other.Target;
            }

            public Type MetaData { get; private set; }
            public Type Target { get; private set; }
        }
        #endregion
    }
}
