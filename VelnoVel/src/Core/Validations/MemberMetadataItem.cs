/*
 * Holds the validation setup found for one reflected property: links to the rule attributes that
 * apply to it, and an ordered list of validators. The factory creates one entry per target
 * property, fills the *RuleLink properties from attributes on the validator type, and adds
 * validators through AddValidator, which moves required validators to the front.
 */
using System.Collections.ObjectModel;
using System.Reflection;

using VelnoVel.Core.Validations.StateRules;
using VelnoVel.Core.Validations.Validators;

namespace VelnoVel.Core.Validations
{
    /// <summary>
    ///     Defines the validation metadata for one member
    /// </summary>
    public class MemberMetadataItem
    {
        #region Constructors

        public MemberMetadataItem(PropertyInfo targetMemberInfo)
        {
            // A null property throws before any state is set; Name starts as the property's own
            // name.
            Check.ArgumentNotNull(targetMemberInfo, "targetMemberInfo");
            TargetMemberInfo = targetMemberInfo;
            Name = TargetMemberInfo.Name;
        }
        #endregion

        #region Properties

        public CalculatedAttribute CalculatedRuleLink { set; get; }


        public bool IsCollection { get; set; }
        public CollectionValidatorAttribute CollectionRuleLink { get; set; }

        public ObjectValidatorAttribute ClassRuleLink { get; set; }

        public ModelStateRuleAttribute ModelStateRuleLink { set; get; }

        public PropertyStateRuleAttribute PropertyStateRuleLink { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Only AddValidator writes to this list; other code reads it through Validators.
        /// </summary>
        private readonly Collection<Validator> _validators = new Collection<Validator>();

        public NotApplicableAttribute NotApplicableRuleLink { get; set; }


        public ReadOnlyAttribute ReadOnlyRuleLink { get; set; }

        public RequiredAttribute RequiredRuleLink { get; set; }

        public ReadOnlyCollection<Validator> Validators
        {
            // Each call returns a new read-only wrapper over the same live list, so validators
            // added later appear in wrappers handed out earlier.
            get { return new ReadOnlyCollection<Validator>(_validators); }
        }

        public PropertyInfo TargetMemberInfo { get; set; }

        public VisibleAttribute VisibleRuleLink { set; get; }
        #endregion

        #region Methods

        public void AddValidator(Validator validator)
        {
            Check.ArgumentNotNull(validator, "validator");

            // Required validators are inserted at index 0 and all others are appended. Example:
            // adding range A, required R, then B gives [R, A, B]; a second required validator R2
            // would then lead, giving [R2, R, A, B].
            if (validator is RequiredValidator)
            {
                _validators.Insert(0, validator);
            }
            else
            {
                _validators.Add(validator);
            }
        }

        #endregion
    }
}
