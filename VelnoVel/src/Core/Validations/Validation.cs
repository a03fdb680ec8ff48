/*
 * Runs validation rules against objects, collections of objects, single property values and member
 * state, through one shared instance reached via Instance. Each entry point checks its
 * ValidationContext, raises the executing notifications, and resolves a RuleSet through
 * TryGetRuleSet, which caches the result on the context. It then runs the matching RuleSet method,
 * logs failures at debug level and raises the executed notifications. Results go into a private
 * Notification first and are merged into the caller's Notification afterwards. The Validate*
 * methods wrap the TryValidate* methods and turn a false result into a ValidationException.
 * Registered handlers live in one list on the singleton, so every caller shares them.
 */
using System.Collections.ObjectModel;

namespace VelnoVel.Core.Validations
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using VelnoVel.Core.Validations.StateRules;
    using VelnoVel.Core.Logging;

    public class Validation : IValidation
    {
        /// <summary>
        /// ValidationContext.ProjectId ignores an assignment of this value, so a context keeps
        /// whatever project id it already had; ValidationMetadataAttribute uses it as the default
        /// project id.
        /// </summary>
        public const int GenericProjectId = 0;

        #region static

        /// <summary>
        /// Set once by the static constructor; since the instance constructor is private, this is
        /// the only Validation object and its handler list and logger are shared process-wide.
        /// </summary>
        private static readonly IValidation _instance;

        #endregion

        /// <summary>
        /// Replaceable through the Logger property; trace output for every run and debug output for
        /// failures go through whichever logger is set here.
        /// </summary>
        private ILogger _logger = LogProvider.GetLogger(typeof (Validation));

        /// <summary>
        /// Every handler here is called before and after each validation run on the shared
        /// instance, after the context's own Handler.
        /// </summary>
        private readonly List<IValidationHandler> _handlers = new List<IValidationHandler>();

        #region constructors
        private Validation()
        {
        }

        static Validation()
        {
            _instance = new Validation();
        }

        #endregion

        #region properties
        public ReadOnlyCollection<IValidationHandler> Handlers
        {
            // The wrapper reads the live list rather than a copy, so it reflects later AddHandler
            // and RemoveHandler calls, but callers cannot change the list through it.
            get { return new ReadOnlyCollection<IValidationHandler>(_handlers); }
        }

        #endregion

        #region methods

        #region state handlers
        public void AddHandler(IValidationHandler handler)
        {
            // Null is ignored, but duplicates are not: adding the same handler twice makes it
            // receive every notification twice.
            if (handler != null)
                _handlers.Add(handler);
        }

        public void RemoveHandler(IValidationHandler handler)
        {
            // List.Remove drops only the first occurrence, so one call undoes one earlier
            // AddHandler for a handler added twice.
            if (handler != null)
                _handlers.Remove(handler);
        }

        public void ClearHandlers()
        {
            _handlers.Clear();
        }
        
        public void ClearHandlers<T>() where T: IValidationHandler
        {
            // ToList takes a snapshot first, because removing from _handlers while enumerating it
            // directly would throw InvalidOperationException.
            foreach (var handler in _handlers.OfType<T>().ToList())
                _handlers.Remove(handler);
        }

        #endregion

        #region model state
        public void UpdatePropertyState(PropertyState propertyState, ValidationContext context)
        {
            // Uses the property-validation check, so a member name is required here as well as a
            // target.
            context.CheckIsValidForPropertyValidation();
            OnExecuting(context);
            RuleSet triggerSet;
            // When no rule set can be resolved, the member state is left untouched and nothing
            // signals that.
            if (TryGetRuleSet(context, out triggerSet))
                triggerSet.ExecuteMemberStateRules(propertyState, context);
        }

        public void UpdateModelState(ModelState modelState, ValidationContext context)
        {
            // Model state is also gated by the property-validation check, so the context must
            // carry a MemberName.
            context.CheckIsValidForPropertyValidation();
            OnExecuting(context);
            RuleSet triggerSet;
            if (TryGetRuleSet(context, out triggerSet))
                triggerSet.ExecuteMemberStateRules(modelState, context);
        }
        #endregion

        #region object validation
        public bool TryValidate(ValidationContext context, Notification results, bool logFailures = true)
        {
            context.CheckIsValidForObjectValidation();
            Logger.Trace("Validating Type {0}...", context);
            OnExecuting(context);
            // A skipped target counts as a pass; OnExecuting has already been raised, but
            // OnExecuted is not raised on this path.
            if (!context.CanExecute(context.Target))
            {
                Logger.Trace("\tValidation for type skipped based on current context {0}", context);
                return true;
            }
            RuleSet ruleSet;
            if (TryGetRuleSet(context, out ruleSet))
            {
                // Collecting into a fresh notification lets failure logging and the executed
                // handlers see only this run's items before they are merged into the caller's
                // results.
                var innerResults = Notification.Success();
                var success = ruleSet.ExecuteRules(context.Target, context, innerResults);
                Logger.Trace("Validation for {0} {1}", context.TargetType.Name, success ? "passed" : "failed");
                if (!success && logFailures)
                    LogValidationFailures(innerResults);
                OnExecuted(context, innerResults);
                results.AddRange(innerResults);
                return success;
            }
            else
            {
                Logger.Trace("\tValidation for type skipped as no rule metadata could be found {0}", context);
                // A missing rule set counts as a pass, so a type with no registered metadata
                // always validates successfully.
                return true;
            }
        }
        #endregion

        #region collection validation
        public bool TryValidateCollection(IEnumerable items, ValidationContext context, Notification results, bool logFailures = true)
        {
            Check.ArgumentNotNull(items, "items");
            Check.ArgumentNotNull(context, "context");
            Logger.Trace("Validating Collection {0} ...", context);
            OnExecuting(context);
            ValidationContext currentContext = null;
            // Stays true for an empty collection, which still raises OnExecuting and OnExecuted
            // once each.
            bool outerSuccess = true;
            var innerResults = Notification.Success();
            foreach (var item in items)
            {
                if (currentContext == null)
                {
                    currentContext = context.Clone(item);
                    // The first item context is cloned from the caller's context with MemberName
                    // cleared, so each item is validated as a whole object rather than as a
                    // member.
                    currentContext.MemberName = null;
                }
                else
                    currentContext = currentContext.Clone(item);
                // The compound & evaluates TryValidate even after an earlier failure, so every
                // item is validated and all failures are collected.
                outerSuccess &= TryValidate(currentContext, innerResults, logFailures);
            }
            Logger.Trace("Validation for Collection {0}", outerSuccess ? "passed" : "failed");
            // Handlers receive the caller's original context with the results of all items
            // combined.
            OnExecuted(context, innerResults);
            results.AddRange(innerResults);
            return outerSuccess;
        }
        #endregion

        #region property validation
        public bool TryValidateProperty(object value, ValidationContext context, Notification results, bool logFailures = true)
        {
            context.CheckIsValidForPropertyValidation();
            Logger.Trace("Validating Property {0}...", context);
            OnExecuting(context);
            RuleSet ruleSet;
            if (TryGetRuleSet(context, out ruleSet))
            {
                var innerResults = Notification.Success();
                var success = ruleSet.ExecuteMemberRules(value, context, innerResults);
                Logger.Trace("Validation for property {0}.{1} {2}", context.TargetType.Name, context.MemberName, success ? "passed" : "failed");
                if (!success && logFailures)
                    LogValidationFailures(innerResults);
                OnExecuted(context, innerResults);
                results.AddRange(innerResults);
                return success;
            }
            else
            {
                Logger.Trace("\tValidation for Property {0} skipped as no rule metadata could be found", context);
                return true;
            }
        }
        #endregion

        #region strict validation handlers
        /// <summary>
        /// Strict Validation of an object.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="logFailures">True By Default. Pass false to manually decide whether to log failures.</param>
        /// <exception cref="ValidationException">Thrown if any rules in the rule set were not met.</exception>
        public void Validate(ValidationContext context, bool logFailures = true)
        {
            // The results are only reachable through the thrown ValidationException; on success
            // they are discarded.
            var results = new Notification();
            if (!TryValidate(context, results, logFailures))
                throw new ValidationException(results);
        }

        public void ValidateCollection(IEnumerable items, ValidationContext context, bool logFailures = true)
        {
            var results = new Notification();
            if (!TryValidateCollection(items, context, results, logFailures))
                throw new ValidationException(results);
        }

        public void ValidateProperty(object value, ValidationContext context, bool logFailures = true)
        {
            var results = new Notification();
            if (!TryValidateProperty(value, context, results, logFailures))
                throw new ValidationException(results);
        }

        #endregion

        #endregion
        
        #region wrapped object members
        public ILogger Logger
        {
            get { return _logger; }
            set { _logger = value; }
        }

        public static IValidation Instance
        {
            get { return _instance; }
        }

        #endregion

        #region private methods
        /// <summary>
        /// Reuses the rule set cached on the context when it targets the context's type, or when it
        /// targets an IEnumerable whose generic arguments include that type; for example, a set for
        /// List&lt;Order&gt; is reused for an Order target. Otherwise it builds one from the
        /// metadata store for the project id and runtime type, caches it on the context and returns
        /// whether one was found.
        /// </summary>
        private bool TryGetRuleSet(ValidationContext context, out RuleSet set)
        {
            bool typeMatchesScopeInstance = false;
            if (context.RuleSet != null)
            {
                var interfaces = ReflectionTools.GetInterfaces(context.RuleSet.Target);
                var genericArugments = ReflectionTools.GetGenericArguments(context.RuleSet.Target);
                typeMatchesScopeInstance = context.RuleSet.Target == context.TargetType || (interfaces.Contains(typeof(IEnumerable)) && genericArugments.Contains(context.TargetType));
            }
            if (context.RuleSet == null || !typeMatchesScopeInstance)
            {
                // Clearing through the RuleSet setter also nulls RuleSetScope, since the setter
                // keeps the two in step.
                context.RuleSet = null;
                var scope = context.RuleSetScope ?? new RuleSetScope(context.ProjectId, context.Target.GetType());
                set = RuleSetFactory.CreateFromMetadataStore(scope);
                // The lookup result is cached even when it is null, so the next call on this
                // context repeats the lookup.
                context.RuleSet = set;
            }
            else
                set = context.RuleSet;
            return set != null;
        }

        private void OnExecuting(ValidationContext context)
        {
            if (context != null)
            {
                // The context's own Handler is notified before the globally registered handlers.
                context.OnExecuting();
                foreach (IValidationHandler handler in _handlers)
                    handler.OnValidationExecuting(context);
            }
        }

        private void OnExecuted(ValidationContext context, Notification results)
        {
            // A null context is skipped without error, so neither the context handler nor the
            // global handlers are told about the run.
            if (context != null)
            {
                context.OnExecuted(results);
                foreach (IValidationHandler handler in _handlers)
                    handler.OnValidationExecuted(context, results);
            }
        }


        private void LogValidationFailures(IEnumerable<NotificationItem> results)
        {
            // Nothing is formatted unless debug logging is on, so failures are invisible at higher
            // log levels.
            if (Logger.IsDebugEnabled)
            {
                // Information items are dropped and the rest are ordered by ascending Severity
                // enum value; a line reads like a tab, then "[Error][Name] message", where the
                // member bracket appears only for ValidationResult items.
                foreach (var failure in results.Where(item => item.Severity != SeverityType.Information).OrderBy(item => item.Severity))
                    Logger.Debug("\t[{1}]{0} {2}", (failure is ValidationResult ? "[" + ((ValidationResult)failure).MemberName + "]" : string.Empty), failure.Severity, failure.ToString());
            }
        }
        #endregion
    }
}
