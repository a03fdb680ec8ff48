/*
 * Metadata for one target type. It holds member entries keyed by property name and optional
 * whole-type and server-only validators, all filled by the factory. Members returns the dictionary
 * itself so the factory can add to it. FindMemberValidators gives a member's validators, or an
 * empty collection for an unknown name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using VelnoVel.Core.Validations.Validators;

namespace VelnoVel.Core.Validations
{
    /// <summary>
    /// This is the metadata for a particular type
    /// </summary>
    public class ValidationMetadataItem
    {
        #region constructors

        /// <summary>
        /// . ctor
        /// </summary>
        /// <param name="target"></param>
        public ValidationMetadataItem(Type target)
        {
            Target = target;
        }

        #endregion

        #region Properties

        /// <summary>
        /// ServerTypeValidator
        /// </summary>
        public CustomValidator ServerTypeValidator
        {
            get;
            set;
        }

        public CustomValidator TypeValidator
        {
            get;
            set;
        }

        /// <summary>
        /// Target Type
        /// </summary>
        public Type Target { get; private set; }

        /// <summary>
        /// The default string comparer makes lookups case-sensitive, so "Id" and "ID" are different
        /// members.
        /// </summary>
        private readonly Dictionary<string, MemberMetadataItem> _members =
            new Dictionary<string, MemberMetadataItem>();
        #endregion

        /// <summary>
        ///  Members
        /// </summary>
        public Dictionary<string, MemberMetadataItem> Members
        {
            get { return _members; }
        }

        #region Methods

        public ReadOnlyCollection<Validator> FindMemberValidators(string memberName)
        {
            // A null or empty name throws before any lookup.
            Check.ArgumentNotNullOrEmptyString(memberName, "memberName");

            if (_members.ContainsKey(memberName))
            {
                return _members[memberName].Validators;
            }

            // An unknown name gets a new empty read-only collection rather than null. Example:
            // asking for "Missing" returns a list with Count 0.
            return new ReadOnlyCollection<Validator>(new Collection<Validator>());
        }

        #endregion
    }
}
