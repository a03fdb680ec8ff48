using System;
using System.Globalization;
using VelnoVel.Core.Resources;


namespace VelnoVel.Core.Validations.Validators
{
	/// <summary>
	/// Base class for all validators. This is used to allow heterogeneous collection
	/// </summary>
	public abstract class Validator : IValidationRule, IRule
	{
		/// <summary>
		/// Default message if none are provided.
		/// </summary>
		protected abstract string DefaultMessageTemplate { get; }

		private string _messageTemplate;
		/// <summary>
		/// Both default to All, so a validator runs in every environment and business event unless
		/// narrowed.
		/// </summary>
		private BusinessEvents _businessEvent = BusinessEvents.All;
		private Environments _environment = Environments.All;
		private SeverityType _severityLevel;

		/// <summary>
		/// Construct a validator.
		/// </summary>
		/// <param name="messageTemplate">The message template to use when performing validation failures.</param>
		protected Validator(string messageTemplate)
		{
			MessageTemplate = messageTemplate;
		}

		#region IValidationRule Members

		/// <summary>
		/// Gets/sets in which context will the validator run.
		/// </summary>
		public BusinessEvents BusinessEvent
		{
			get { return _businessEvent; }
			set { _businessEvent = value; }
		}

		/// <summary>
		/// Gets/sets the environment of validation to run.
		/// </summary>
		public Environments Environment
		{
			get { return _environment; }
			set { _environment = value; }
		}

		/// <summary>
		/// Determinates if the validation should be performed.
		/// </summary>
		/// <param name="context">Validation context.</param>
		/// <returns>true if validation can be performed; otherwise false.</returns>
		public bool CanExecute(ValidationContext context)
		{
			// Both enums are used as flags. A rule runs only when its environment and its business
			// event each share at least one flag with the context. A side set to no flags never
			// runs.
			return (Environment & context.Environment) > 0 && (BusinessEvent & context.BusinessEvent) > 0;
		}

		/// <summary>
		/// Execute the validation
		/// </summary>
		/// <param name="value">Current value.</param>
		/// <param name="context">validation of the validation to execute.</param>
		/// <param name="results">Notification instance to log any validation error.</param>
		/// <returns>Return true if the validation can execute and it suceeded; otherwise false.</returns>
		public bool Validate(object value, ValidationContext context, Notification results)
		{
			// A rule that cannot execute counts as passed. DoValidate is then not called and
			// nothing is logged.
			return !CanExecute(context) || DoValidate(value, context, results);
		}

		/// <summary>
		/// Gets/sets the message template.
		/// </summary>
		public string MessageTemplate
		{
			// Assigning null falls back to DefaultMessageTemplate. CreateValidator does exactly
			// that when no resource is configured.
			get { return _messageTemplate ?? DefaultMessageTemplate; }
			set { _messageTemplate = value; }
		}

		/// <summary>
		/// Gets/sets the validation severity level.
		/// </summary>
		public SeverityType SeverityLevel
		{
			set { _severityLevel = value; }
			get { return _severityLevel; }
		}

		/// <summary>
		/// Gets/sets the type of the target supported by the validation.
		/// </summary>
		public Type TargetType { get; set; }

		/// <summary>
		/// Gets/sets the type that triggers this validation.
		/// </summary>
		public Type ValidatorType { get; set; }

		/// <summary>
		/// Do the validation on the specified value.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <param name="context">Validation context.</param>
		/// <param name="results">Notification instance to log any validation error.</param>
		/// <returns>A bool indicating if the validation suceeded.</returns>
		protected internal abstract bool DoValidate(object value, ValidationContext context, Notification results);

		/// <summary>
		/// Format the error message of the validation to log.
		/// </summary>
		/// <param name="memberName">Name of the target beeing validated.</param>
		/// <returns>Formatted text.</returns>
		protected virtual string FormatMessage(string memberName)
		{
			return string.Format(CultureInfo.CurrentCulture, MessageTemplate, memberName);
		}

		/// <summary>
		/// Gets a string containing the values that are used by the validator in the message template. The values are separated by the ';' character (CONCEPTUAL MODEL OF VALIDATION: CORE 1.0 - TABLE F.3).
		/// </summary>
		/// <param name="memberName">The name of the target.</param>
		/// <returns>Returns the names separated by ';'.</returns>
		protected virtual string GetMessageTemplateKeys(string memberName)
		{
			return memberName;
		}

		/// <summary>
		/// Logs the validation result.
		/// </summary>
		/// <param name="message">Message to log.</param>
		/// <param name="target">Target of the validation.</param>
		/// <param name="memberName">Name of the target of the validation.</param>
		/// <returns>Instance of the result validation created.</returns>
		protected ValidationResult LogValidationResult(string message, object target, string memberName)
		{
			// The result keeps the unformatted template and the ';'-separated keys alongside the
			// formatted message.
			ValidationResult result = new ValidationResult(message, SeverityLevel, target, memberName)
				{
					MessageTemplate = MessageTemplate,
					MessageTemplateKeys = GetMessageTemplateKeys(memberName)
				};
			return result;
		}
		#endregion
	}

	/// <summary>
	/// Base class for validators that validate values of types that are known at compile time.
	/// </summary>
	/// <typeparam name="T">The type this validator expects.</typeparam>
	public abstract class Validator<T> : Validator
	{
		/// <summary>
		/// Do the actual logic for the validation.
		/// </summary>
		/// <remarks>This method typically shouldn't be called directly as it skips
		/// important logic in the <see cref="Validator.Validate(object,ValidationContext,Notification)"/> method.</remarks>
		/// <param name="value">The value to validate.</param>
		/// <param name="context">Contextual information for the target being validated.</param>
		/// <param name="results">Notification instance to log any validation error.</param>
		/// <returns>True if validation succeeds; false otherwise.</returns>
		protected abstract bool DoValidate(T value, ValidationContext context, Notification results);

		/// <summary>
		/// Construct a new <see cref="Validator"/> instance.
		/// </summary>
		/// <param name="messageTemplate">The message template for this validator.</param>
		protected Validator(string messageTemplate) : base(messageTemplate)
		{
		}

		/// <summary>
		/// Perform the actual validation check on the value.
		/// </summary>
		/// <param name="value">The value to validate.</param>
		/// <param name="context">Contextual information for the validation to execute.</param>
		/// <param name="results">Notification instance to log any validation error.</param>
		/// <returns>True if value is valid; false otherwise.</returns>
		public bool Validate(T value, ValidationContext context, Notification results)
		{
			// This overload skips the environment and business-event check in Validate(object,
			// ...), so the rule always runs.
			return DoValidate(value, context, results);
		}

		/// <summary>
		/// Perform the actual validation check on the value.
		/// </summary>
		/// <param name="value">The value to validate.</param>
		/// <param name="context">Contextual information for the validation to execute.</param>
		/// <param name="results">Notification instance to log any validation error.</param>
		/// <returns>True if value is valid; false otherwise.</returns>
		protected internal override bool DoValidate(object value, ValidationContext context, Notification results)
		{
			// A value of the wrong type is logged as a failure instead of surfacing as a cast
			// exception.
			if (!IsValueTypeCompliant(value))
			{
				// The value is non-null here as long as IsValueTypeCompliant accepts null, as the
				// default does.
				string message = string.Format(CultureInfo.CurrentCulture, ValidationMessages.E0007, context.MemberName, typeof(T).FullName, value.GetType().FullName);
				ValidationResult validation = LogValidationResult(message, context.Target, context.MemberName);
				// This message is not built from this validator's template, so the stored template
				// is replaced by the already formatted text.
				validation.MessageTemplate = message;
				results.Add(validation);
				return false;
			}

			return DoValidate((T)value, context, results);
		}

		/// <summary>
		/// Gets if the specified value is compliant with T type.
		/// </summary>
		/// <param name="value">Value to validate.</param>
		/// <returns>A bool indicating if the value type is compliant.</returns>
		protected virtual bool IsValueTypeCompliant(object value)
		{
			// Null is accepted so each typed validator decides how to treat it;
			// StringLengthValidator lets it pass.
			return value == null || value is T;
		}
	}
}
