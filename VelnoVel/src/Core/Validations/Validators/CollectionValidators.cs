/*
 * Validates collection-valued members: one validator hands every item to the shared validation
 * instance, one requires at least one item, and one forbids equal items. Each reads the value as
 * IEnumerable, so a value that is not enumerable is handled like null. The required and unique
 * checks add one message, built from the member name, to the results and return false.
 */
using System;
using System.Collections;
using System.Linq;
using VelnoVel.Core.Resources;

namespace VelnoVel.Core.Validations.Validators
{
    /// <summary>
    /// Validates every item of a collection member with its own rules.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class CollectionValidatorAttribute : ValidatorAttribute
    {
        protected override Validator DoCreateValidator(Type targetType, Type validatorType)
        {
            // The validator is given the target and validator types, as the other validators are.
            return new CollectionValidator { TargetType = targetType, ValidatorType = validatorType };
        }
    }

    /// <summary>
    /// Validates each item of the collection; the items' results are added, a null collection passes.
    /// </summary>
    public class CollectionValidator : Validator
    {
        public CollectionValidator() : base(null)
        {
        }

        protected override string DefaultMessageTemplate
        {
            // The validator has no message of its own; any failures come from the items' own
            // results.
            get { return string.Empty; }
        }

        protected internal override bool DoValidate(object value, ValidationContext context, Notification results)
        {
            var items = value as IEnumerable;
            // A null or non-enumerable value passes without calling TryValidateCollection.
            return items == null || Validation.Instance.TryValidateCollection(items, context, results);
        }
    }

    /// <summary>
    /// Fails for a null or empty collection.
    /// </summary>
    public class CollectionRequiredValidator : Validator
    {
        public CollectionRequiredValidator(string messageTemplate = null) : base(messageTemplate)
        {
        }

        protected override string DefaultMessageTemplate
        {
            get { return ValidationMessages.E5002; }
        }

        protected internal override bool DoValidate(object value, ValidationContext context, Notification results)
        {
            var items = value as IEnumerable;
            // Any stops at the first item. A null value, a non-enumerable value and an empty list
            // all fail here, unlike in the other two checks.
            if (items != null && items.Cast<object>().Any())
                return true;
            results.Add(LogValidationResult(FormatMessage(context.MemberName), context.Target, context.MemberName));
            return false;
        }
    }

    /// <summary>
    /// Fails when the collection holds two equal items.
    /// </summary>
    public class CollectionUniqueValidator : Validator
    {
        public CollectionUniqueValidator(string messageTemplate = null) : base(messageTemplate)
        {
        }

        protected override string DefaultMessageTemplate
        {
            get { return ValidationMessages.E5003; }
        }

        protected internal override bool DoValidate(object value, ValidationContext context, Notification results)
        {
            // The items are copied into one list so that Distinct and Count see the same items.
            // Distinct uses the items' Equals and GetHashCode, so [1, 2, 2] gives 2 against 3 and
            // fails, while null and [] pass.
            var items = (value as IEnumerable)?.Cast<object>().ToList();
            if (items == null || items.Distinct().Count() == items.Count)
                return true;
            results.Add(LogValidationResult(FormatMessage(context.MemberName), context.Target, context.MemberName));
            return false;
        }
    }
}
