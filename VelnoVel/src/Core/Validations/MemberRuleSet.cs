/*
 * Holds the validators and state rules attached to one property or field and runs them against a
 * ValidationContext. A caller checks CanExecuteValidators, then calls ExecuteValidationRules with
 * the member's value, which GetValue reads through reflection; ExecuteStateRules separately fills
 * a PropertyState or ModelState. The factory sets the collection rules from entries already in
 * Validators, and they are consulted only when IsCollection is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoVel.Core.Validations.Validators;
using VelnoVel.Core.Validations.StateRules;
using System.Linq.Expressions;
using System.Reflection;

namespace VelnoVel.Core.Validations
{
	public class MemberRuleSet
	{
		public MemberRuleSet(MemberInfo memberInfo)
		{
			Check.ArgumentNotNull(memberInfo, "memberInfo");
			MemberInfo = memberInfo;
			MemberName = MemberInfo.Name;

			// At most one of these casts succeeds; GetValue reads through whichever one is set.
			PropertyInfo = memberInfo as PropertyInfo;
			FieldInfo = memberInfo as FieldInfo;

			Validators = new List<IValidationRule>();
		}

		public List<IValidationRule> Validators { get; private set; }
		public IValidationRule CollectionRule { get; set; }
		public IValidationRule CollectionUniqueRule { get; set; }
		public IValidationRule CollectionRequiredRule { get; set; }

		public IStateRule IsCalculatedRule { get; set; }
		public bool IsCollection { get; set; }
		public IStateRule IsNotApplicableRule { get; set; }
		public IStateRule IsReadOnlyRule { get; set; }
		public IStateRule IsRequiredRule { get; set; }
		public IStateRule IsVisibleRule { get; set; }

		public MemberInfo MemberInfo { get; private set; }
		public string MemberName { get; private set; }

		public IStateRule MemberStateRule { get; set; }
		public IStateRule ModelStateRule { get; set; }

		private FieldInfo FieldInfo { get; set; }
		private PropertyInfo PropertyInfo { get; set; }

		public bool CanExecuteValidators(ValidationContext context)
		{
			// Collection members run validators when any one of the three collection rules can
			// execute; with none of them set this returns false.
			if (IsCollection)
			{
				return ((CollectionRule != null && CollectionRule.CanExecute(context))
					|| (CollectionUniqueRule != null && CollectionUniqueRule.CanExecute(context))
					|| (CollectionRequiredRule != null && CollectionRequiredRule.CanExecute(context)));
			}

			// Client-only runs evaluate a fresh PropertyState, so validation happens only for a
			// member that is visible, applicable and writable; with no IsVisibleRule, visibility
			// defaults to false and this returns false.
			if ((context.Environment & Environments.ClientOnly) > 0)
			{
				var clientState = new PropertyState();
				RunClientStateRules(clientState, context);

				return (clientState.IsVisible && clientState.IsApplicable && !clientState.IsReadOnly);
			}

			return true;
		}

		public void ExecuteStateRules(StatePropertyBag state, ValidationContext context)
		{
			// The bag is handled according to its runtime type; a bag of neither type is left
			// untouched.
			var modelState = state as ModelState;
			var propertyState = state as PropertyState;

			if (propertyState != null)
			{
				RunClientStateRules(propertyState, context);

				if (IsRequiredRule != null)
				{
					IsRequiredRule.Execute(propertyState, context);
				}
				else
				{
					// Without a rule the flag is set to false explicitly rather than left as the
					// bag had it.
					propertyState.IsRequired = false;
				}

				if (MemberStateRule != null)
				{
					MemberStateRule.Execute(propertyState, context);
				}
			}

			if (modelState != null)
			{
				// Messages are cleared first so only those the ModelStateRule sets remain.
				modelState.CanInsertMessage = null;
				modelState.CanUpdateMessage = null;
				modelState.CanDeleteMessage = null;

				if (ModelStateRule != null)
				{
					ModelStateRule.Execute(modelState, context);
				}
			}
		}

		public bool ExecuteValidationRules(object value, ValidationContext context, Notification results)
		{
			var validated = true;

			var memberViolations = Notification.Success();

			// Validators run in list order and stop at the first failure; violations recorded
			// before and by that validator are kept.
			foreach (var wrapper in Validators)
			{
				if (!wrapper.Validate(value, context, memberViolations))
				{
					validated = false;
					break;
				}
			}

			// The target receives this member's violations under context.MemberName, even when the
			// list is empty, before they are added to the shared results.
			var supportNotifyDataErrorInfo = context.Target as ISupportNotifyDataErrorInfo;
			if (supportNotifyDataErrorInfo != null)
			{
				supportNotifyDataErrorInfo.ProcessPropertyValidationErrors(context.MemberName, memberViolations.Cast<ValidationResult>().ToList());
			}

			results.AddRange(memberViolations);

			return validated;
		}

		public object GetValue(object instance)
		{
			if (PropertyInfo != null)
			{
				return PropertyInfo.GetValue(instance, null);
			}
			return FieldInfo.GetValue(instance);
		}

		/// <summary>
		/// Missing rules give defaults: applicable true, read-only false, visible false.
		/// </summary>
		private void RunClientStateRules(PropertyState propertyState, ValidationContext context)
		{
			if (IsNotApplicableRule != null)
			{
				IsNotApplicableRule.Execute(propertyState, context);
			}
			else
				propertyState.IsApplicable = true;

			if (IsReadOnlyRule != null)
			{
				IsReadOnlyRule.Execute(propertyState, context);
			}
			else
				propertyState.IsReadOnly = false;

			if (IsVisibleRule != null)
			{
				IsVisibleRule.Execute(propertyState, context);
			}
			else
				propertyState.IsVisible = false;
		}
	}
}
