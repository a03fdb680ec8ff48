/*
 * Builds a RuleSet for a scope from validation metadata. Create groups the given types into
 * metadata items by key, merging types that share a key, while CreateFromMetadataStore uses the
 * global store instead; both end in CreateFromMetaData. That method builds from the
 * generic-project entry for the target, then overlays the entry for the scope's own project,
 * merging class rules and member rules by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoVel.Core.Validations.Validators;

namespace VelnoVel.Core.Validations
{
  public static class RuleSetFactory
  {
    public static RuleSet Create(RuleSetScope scope, List<Type> validators)
    {
      Check.ArgumentNotNull(scope, "scope");
      Check.ArgumentNotNull(validators, "validators");

			var metadataItems = new Dictionary<ValidationMetaDataItemKey, ValidationMetadataItem>();

			// The caller's list is modified: the target is inserted at index 0 so it is processed
			// before the other types.
			if (!validators.Contains(scope.Target))
			{
				validators.Insert(0, scope.Target);
			}

      foreach(var current in validators)
      {
				var key = ValidationMetadataFactory.CreateMetadataKey(current);
				ValidationMetadataItem item;
				// The first type with a key creates the item; later types with the same key are
				// added into it.
				if (!metadataItems.TryGetValue(key, out item))
        {
					item = ValidationMetadataFactory.Create(key, current);
					metadataItems.Add(key, item);
				}
				else
				{
					ValidationMetadataFactory.Add(key, current, item);
        }
      }
      
      return CreateFromMetaData(scope, metadataItems);
			
    }

		/// <summary>
		/// Example: for project 7, a generic item builds the set and a project-7 item is merged on
		/// top; with only the project-7 item the set is built from it alone. A project id of 0 or
		/// less uses only the generic item, and with no matching item the result is null.
		/// </summary>
		internal static RuleSet CreateFromMetaData(RuleSetScope scope, IDictionary<ValidationMetaDataItemKey, ValidationMetadataItem> metadataItems)
		{
			RuleSet set = null;

			ValidationMetadataItem metadata;
      var target = scope.Target;
			if (metadataItems.TryGetValue(new ValidationMetaDataItemKey(Validation.GenericProjectId, target), out metadata))
			{
				set = CreateRuleSet(scope, metadata);
			}
			if(scope.ProjectId > 0)
			{
				if (metadataItems.TryGetValue(new ValidationMetaDataItemKey(scope.ProjectId, target), out metadata))
				{
					if (set != null)
					{
						UpdateRuleSet(metadata, set);
					}
					else
					{
						set = CreateRuleSet(scope, metadata);
					}
				}
			}
      
			return set;
		}

    public static RuleSet CreateFromMetadataStore(RuleSetScope scope)
    {
      var items = ValidationMetadataStore.Instance.Items;
      return CreateFromMetaData(scope, items);
    }

    private static MemberRuleSet CreateMemberRuleSet(MemberMetadataItem metadata)
    {
      var memberRuleSet = new MemberRuleSet(metadata.TargetMemberInfo)
      {
        IsCollection = metadata.IsCollection,
        IsRequiredRule = metadata.RequiredRuleLink,
        IsNotApplicableRule = metadata.NotApplicableRuleLink,
        IsVisibleRule = metadata.VisibleRuleLink,
        IsReadOnlyRule = metadata.ReadOnlyRuleLink,
        IsCalculatedRule = metadata.CalculatedRuleLink,
        MemberStateRule = metadata.PropertyStateRuleLink,
        ModelStateRule = metadata.ModelStateRuleLink
      };
      memberRuleSet.Validators.AddRange(metadata.Validators);

      // SingleOrDefault throws if a member has more than one validator of the same collection
      // type.
      if (memberRuleSet.IsCollection)
      {
				memberRuleSet.CollectionRule = memberRuleSet.Validators.OfType<CollectionValidator>().SingleOrDefault();
				memberRuleSet.CollectionUniqueRule = memberRuleSet.Validators.OfType<CollectionUniqueValidator>().SingleOrDefault();
				memberRuleSet.CollectionRequiredRule = memberRuleSet.Validators.OfType<CollectionRequiredValidator>().SingleOrDefault();
      }

      return memberRuleSet;
    }

    private static RuleSet CreateRuleSet(RuleSetScope scope, ValidationMetadataItem metadata)
    {
			var set = new RuleSet(scope);
      UpdateRuleSet(metadata, set);
      return set;
    }

    private static void UpdateMemberRuleSet(MemberMetadataItem metadata, MemberRuleSet set)
		{
			// Project links replace generic ones only when non-null.
			set.IsRequiredRule = metadata.RequiredRuleLink ?? set.IsRequiredRule;
			set.IsNotApplicableRule = metadata.NotApplicableRuleLink ?? set.IsNotApplicableRule;
			set.IsVisibleRule = metadata.VisibleRuleLink ?? set.IsVisibleRule;
			set.IsReadOnlyRule = metadata.ReadOnlyRuleLink ?? set.IsReadOnlyRule;
			set.IsCalculatedRule = metadata.CalculatedRuleLink ?? set.IsCalculatedRule;
			set.MemberStateRule = metadata.PropertyStateRuleLink ?? set.MemberStateRule;
			set.ModelStateRule = metadata.ModelStateRuleLink ?? set.ModelStateRule;

			// Validators are appended, so those from the generic item run before project ones;
			// only CollectionRule is taken from the new validators, and only when still unset.
			set.Validators.AddRange(metadata.Validators);
			if (set.CollectionRule == null)
			{
				set.CollectionRule = metadata.Validators.OfType<CollectionValidator>().SingleOrDefault();
			}

		}

    private static void UpdateRuleSet(ValidationMetadataItem metadata, RuleSet set)
    {
      Check.ArgumentNotNull(metadata, "metadata");
      Check.ArgumentNotNull(set, "set");

      // Class rules are appended in order, generic before project when both exist.
      if (metadata.TypeValidator != null)
      {
				set.ClassRules.Add(metadata.TypeValidator);
      }

			if (metadata.ServerTypeValidator != null)
			{
				set.ClassRules.Add(metadata.ServerTypeValidator);
			}

      foreach (var currentMemberMetadata in metadata.Members)
      {
				MemberRuleSet memberRuleSet;
				// A member already in the set is merged; a new one gets a fresh MemberRuleSet.
				if (!set.MemberRules.TryGetValue(currentMemberMetadata.Key, out memberRuleSet))
				{
					set.MemberRules.Add(currentMemberMetadata.Key, CreateMemberRuleSet(currentMemberMetadata.Value));
				}
				else
				{
					UpdateMemberRuleSet(currentMemberMetadata.Value, memberRuleSet);
        }
      }
    }
  }
}
