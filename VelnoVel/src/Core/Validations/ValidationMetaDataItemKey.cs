/*
 * Dictionary key that pairs a project id with a type. Two keys are equal when both parts match.
 * The hash is computed once in the constructor as the XOR of the two parts' hashes.
 */
using System;

namespace VelnoVel.Core.Validations
{
    public class ValidationMetaDataItemKey : IEquatable<ValidationMetaDataItemKey>
    {
        private readonly int _hashCode;
        private readonly long _projectId;
        private readonly Type _type;

        /// <summary>
        /// A key built from a type alone uses project id 0.
        /// </summary>
        public ValidationMetaDataItemKey(Type type) : this(0, type)
        {
        }

        public ValidationMetaDataItemKey(long projectId, Type type)
        {
            _hashCode = 0;
            _projectId = projectId;
            _type = type;
            // A null type throws NullReferenceException here. With project id 0 the hash equals
            // the type's own hash, because 0L hashes to 0.
            _hashCode = _projectId.GetHashCode() ^ _type.GetHashCode();
        }

        public long ProjectId
        {
            get { return _projectId; }
        }

        public Type Type
        {
            get { return _type; }
        }

        public bool Equals(ValidationMetaDataItemKey other)
        {
            return !ReferenceEquals(other, null) && ProjectId == other.ProjectId && Type == other.Type;
        }

        public override bool Equals(object obj)
        {
            // Null or a non-key object is never equal to a key.
            var key = obj as ValidationMetaDataItemKey;

            if (key == null)
            {
                return false;
            }

            return Equals(key);
        }

        public override int GetHashCode()
        {
            return _hashCode;
        }
    }
}
