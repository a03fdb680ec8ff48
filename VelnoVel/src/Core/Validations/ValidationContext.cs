/*
 * Carries the per-run settings for a validation call: the target, optional member name, project
 * id, environment and business-event flags, an execute predicate, a per-context handler, and a
 * shared items dictionary. It also caches the resolved RuleSet and its scope. Clone copies all of
 * these onto a new target so that collection validation can step item by item. It reuses the
 * parent's rule set only when the cloned scope equals the parent's. Extension methods check a
 * context before object or property validation and build ValidationResults of each severity.
 */
using System.Globalization;

namespace VelnoVel.Core.Validations
{
    using System;
    using System.Collections.Generic;

    public class ValidationContext
    {
        private long _projectId;
        private RuleSet _ruleSet;
        private BusinessEvents _businessEvent = BusinessEvents.All;
        private Environments _environment = Environments.All;
        /// <summary>
        /// Shared by reference with every clone, so items added while validating one collection
        /// element are visible to the others and to the original context.
        /// </summary>
        private Dictionary<object, object> _items = new Dictionary<object, object>();

        public ValidationContext()
        {
            // By default every target is allowed to run; TryValidate treats a false result as a
            // skipped, passing target.
            CanExecute = (obj) => { return true; };
        }

        public ValidationContext(object target)
            : this()
        {
            // The parameterless constructor leaves Target null, and TargetType then throws on
            // access, so only these constructors give a usable target.
            Check.ArgumentNotNull(target, "target");
            Target = target;
        }

        public ValidationContext(object target, string memberName)
            : this(target)
        {
            Check.ArgumentNotNullOrEmptyString(memberName, "memberName");
            MemberName = memberName;
        }

        private ValidationContext(object target, ValidationContext parentContext) : this(target)
        {
            // Assigns the parent's dictionary itself, not a copy.
            Items = parentContext.Items;
            // Because the setter ignores GenericProjectId, a parent id of zero leaves the clone at
            // its own default.
            ProjectId = parentContext.ProjectId;
            CanExecute = parentContext.CanExecute;
            Environment = parentContext.Environment;
            BusinessEvent = parentContext.BusinessEvent;
            Handler = parentContext.Handler;
            MemberName = parentContext.MemberName;
            var currentScope = parentContext.RuleSetScope;
            if (currentScope != null)
            {
                // The scope is re-derived for the new item's runtime type; for a collection of one
                // type the clone equals the parent scope and the cached RuleSet is shared.
                var newScope = currentScope.Clone(TargetType);
                if (newScope.Equals(currentScope))
                    RuleSet = parentContext.RuleSet;
                RuleSetScope = newScope;
            }
        }

        public BusinessEvents BusinessEvent
        {
            get { return _businessEvent; }
            set { _businessEvent = value; }
        }

        public Func<object, bool> CanExecute { get; set; }

        public Environments Environment
        {
            get { return _environment; }
            set { _environment = value; }
        }

        public IValidationHandler Handler { get; set; }

        public Dictionary<object, object> Items
        {
            get { return _items; }
            private set { _items = value; }
        }

        public string MemberName { get; set; }

        public long ProjectId
        {
            get { return _projectId; }
            set
            {
                // Assigning GenericProjectId is a no-op rather than a reset, so once a project id
                // is set, this property cannot return it to the generic id.
                if (value != Validation.GenericProjectId)
                    _projectId = value;
            }
        }

        public RuleSet RuleSet
        {
            get { return _ruleSet; }
            set
            {
                // RuleSetScope is kept in step with the rule set: it becomes the set's Scope, or
                // null when the set is cleared.
                _ruleSet = value;
                if (_ruleSet != null)
                    RuleSetScope = _ruleSet.Scope;
                else
                    RuleSetScope = null;
            }
        }

        public RuleSetScope RuleSetScope { get; private set; }
        public object Target { get; set; }
        public Type TargetType
        {
            get { return Target.GetType(); }
        }

        /// <summary>
        /// When the resulting ValidationContext cannot be determined at runtime, supply an empty validation context.
        /// </summary>
        /// <returns></returns>
        public static ValidationContext Empty()
        {
            // The result has no Target, so it fails CheckIsValidForObjectValidation and
            // CheckIsValidForPropertyValidation until a target is assigned.
            return new ValidationContext();
        }

        public static ValidationContext Empty(Environments environment)
        {
            return new ValidationContext() { Environment = environment };
        }

        /// <summary>
        /// A client only validation context for the supplied instance.
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        public static ValidationContext ForClient(object instance)
        {
            return new ValidationContext(instance) { Environment = Environments.ClientOnly };
        }

        /// <summary>
        /// A client only validation context for the supplied instance.
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="memberName"></param>
        /// <returns></returns>
        public static ValidationContext ForClient(object instance, string memberName)
        {
            return new ValidationContext(instance, memberName) { Environment = Environments.ClientOnly };
        }

        /// <summary>
        /// A server only validation context for the supplied instance.
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        public static ValidationContext ForServer(object instance)
        {
            return new ValidationContext(instance) { Environment = Environments.ServerOnly };
        }

        /// <summary>
        /// A server only validation context for the supplied instance.
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="memberName"></param>
        /// <returns></returns>
        public static ValidationContext ForServer( object instance, string memberName)
        {
            return new ValidationContext(instance, memberName) { Environment = Environments.ServerOnly };
        }
        
        /// <summary>
        /// Used when validating collections to construct another context with the same characteristics 
        /// </summary>
        /// <param name="instance"></param>
        public virtual ValidationContext Clone(object instance)
        {
            // Virtual so that a subclass can return its own type for collection items;
            // TryValidateCollection calls it once per element.
            return new ValidationContext(instance, this);
        }

        public void OnExecuted(Notification results)
        {
            if (Handler != null)
                Handler.OnValidationExecuted(this, results);
        }

        public void OnExecuting()
        {
            if (Handler != null)
                Handler.OnValidationExecuting(this);
        }


        public override string ToString()
        {
            // Guards Target before reading TargetType, since TargetType throws on a context that
            // has no target.
            return String.Format(CultureInfo.InvariantCulture, "[Type={0};Member={1};Environment={2};BusinessEvent={3};ProjectId={4}]", Target != null ? TargetType.Name : "N/A", MemberName ?? "N/A", Environment, BusinessEvent, ProjectId);
        }

        public bool MatchesBusinessEvent(BusinessEvents businessEvent)
        {
            // The flags match when they share at least one set bit; a context left at its default
            // BusinessEvents.All is compared through the same bitwise test.
            return (BusinessEvent & businessEvent) > 0;
        }

        public bool MatchesEnvironment(Environments environment)
        {
            return (Environment & environment) > 0;
        }


        public IValidationStrategy ValidationStrategy { get; set; }
    }

    public static class ValidationContextExtensions
    {
        public static void CheckIsValidForObjectValidation(this ValidationContext context)
        {
            Check.ArgumentNotNull(context, "context");
            // Object validation needs only a target; the property check below adds a non-empty
            // MemberName.
            Check.ArgumentNotNull(context.Target, "Target");
        }

        public static void CheckIsValidForPropertyValidation(this ValidationContext context)
        {
            Check.ArgumentNotNull(context, "context");
            Check.ArgumentNotNull(context.Target, "Target");
            Check.ArgumentNotNullOrEmptyString(context.MemberName, "MemberName");
        }

        public static ValidationResult Error(this ValidationContext context, string message)
        {
            return CreateValidationResult(context, message, SeverityType.Error);
        }


        public static ValidationResult Information(this ValidationContext context, string message)
        {
            return CreateValidationResult(context, message, SeverityType.Information);
        }

        public static ValidationResult Warning(this ValidationContext context, string message)
        {
            return CreateValidationResult(context, message, SeverityType.Warning);
        }

        private static ValidationResult CreateValidationResult(this ValidationContext context, string message, SeverityType severity)
        {
            // Every severity helper rejects a null or empty message before building the result.
            Check.ArgumentNotNullOrEmptyString(message, "message");
            return new ValidationResult(message, severity, context);
        }
    }
}
