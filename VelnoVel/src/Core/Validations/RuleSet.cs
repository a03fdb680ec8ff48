/*
 * A RuleSet holds, for one scope, class-level validators and a map from member name to
 * MemberRuleSet. ExecuteRules validates every member with a value read from context.Target, then
 * runs class rules only if all members passed; ExecuteMemberRules and ExecuteMemberStateRules act
 * on the single member named in the context. EmptyRuleSet serves a scope with no rules and reports
 * success without doing anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using VelnoVel.Core.Validations.Validators;
using VelnoVel.Core.Validations.StateRules;

namespace VelnoVel.Core.Validations
{
  public class RuleSet
  {
    public RuleSet(RuleSetScope scope)
    {
      Check.ArgumentNotNull(scope, "scope");
      Scope = scope;
      ClassRules = new List<CustomValidator>();
      MemberRules = new Dictionary<string, MemberRuleSet>();
    }

    public List<CustomValidator> ClassRules { get; private set; }
    public Dictionary<string, MemberRuleSet> MemberRules { get; private set; }

    public long ProjectId
    {
      get { return Scope.ProjectId; }
    }

    public RuleSetScope Scope { get; private set; }

    public Type Target
    {
      get { return Scope.Target; }
    }

    public virtual bool ExecuteMemberRules(object value, ValidationContext context, Notification results)
    {
      // Stays true when the target cannot execute, the member has no rules or its validators are
      // gated off; otherwise it carries the validators' result.
      var skipOtherRules = true;

      MemberRuleSet memberRule;
      // context.MemberName must not be null here, since Dictionary.TryGetValue throws on a null
      // key.
      if (context.CanExecute(context.Target) && MemberRules.TryGetValue(context.MemberName, out memberRule))
      {
        if (memberRule.CanExecuteValidators(context))
        {
          skipOtherRules = memberRule.ExecuteValidationRules(value, context, results);
        }
      }

      return skipOtherRules;
    }

    public virtual void ExecuteMemberStateRules(StatePropertyBag memberState, ValidationContext context)
    {
      MemberRuleSet memberRule;
      if (MemberRules.TryGetValue(context.MemberName, out memberRule))
      {
        memberRule.ExecuteStateRules(memberState, context);
      }
    }

    public virtual bool ExecuteRules(object instance, ValidationContext context, Notification results)
    {
      var validated = true;
      foreach (var memberRuleSet in MemberRules.Values)
      {
        // Setting the name before each member lets its validators and notify target see which
        // member is running; a failing member does not stop the rest, so every member's violations
        // are gathered.
        context.MemberName = memberRuleSet.MemberName;
        if (memberRuleSet.CanExecuteValidators(context) &&
            !memberRuleSet.ExecuteValidationRules(memberRuleSet.GetValue(context.Target), context, results))
        {
          validated = false;
        }
      }

      // Cleared so the class rules and later handlers treat what follows as class-level.
      context.MemberName = null;

      if (validated)
      {
        validated = ExecuteClassRules(instance, context, results);
      }

      return validated;
    }

    private bool ExecuteClassRules(object instance, ValidationContext context, Notification results)
    {
      var validated = true;
      var classViolations = Notification.Success();

      foreach (var wrapper in ClassRules)
      {
        // The first failing class rule ends the loop.
        validated &= wrapper.Validate(instance, context, classViolations);
        if (!validated)
        {
          break;
        }
      }

      // The instance gets its class violations even when the list is empty.
      var supportNotifyDataErrorInfo = instance as ISupportNotifyDataErrorInfo;
      if (supportNotifyDataErrorInfo != null)
      {
        supportNotifyDataErrorInfo.ProcessClassValidationErrors(classViolations.Cast<ValidationResult>().ToList());
      }

      results.AddRange(classViolations);
      return validated;
    }
  }

  public class EmptyRuleSet : RuleSet
  {
    public EmptyRuleSet(RuleSetScope scope)
		  : base(scope)
    {
    }

    public override bool ExecuteMemberRules(object value, ValidationContext context, Notification results)
    {
      return true;
    }

    public override void ExecuteMemberStateRules(StatePropertyBag memberState, ValidationContext context)
    {
    }

    public override bool ExecuteRules(object instance, ValidationContext context, Notification results)
    {
      return true;
    }
  }
}
