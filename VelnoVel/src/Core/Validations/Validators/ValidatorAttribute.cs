using System;
using System.Globalization;
using System.Reflection;
using VelnoVel.Core.Resources;
using VelnoVel.Resources;

namespace VelnoVel.Core.Validations.Validators
{
	/// <summary>
	/// Base class for attributes that will create appropriate <see cref="Validator"/>
	/// instances.
	/// </summary>
	/// <remarks>
	/// Individual subclasses are responsible for doing any necessary type conversion
	/// from attribute parameter values to types expected by the validator.
	/// </remarks>
	public abstract class ValidatorAttribute : Attribute
	{
		/// <summary>
		/// Gets/sets on which context will the validator attribute execute.
		/// </summary>
		public BusinessEvents BusinessEvent
		{
			get { return _businessEvent; }
			set
			{
				_businessEvent = value;
			}
		}

		/// <summary>
		/// Gets/sets on which environment to execute the attribute.
		/// </summary>
		public Environments Environment
		{
			get { return _environment; }
			set
			{
				_environment = value;
			}
		}

		/// <summary>
		/// Gets/sets the message template resource resource name.
		/// </summary>
		public string MessageTemplateResourceName
		{
			get { return _messageTemplateResourceName; }
			set
			{
				// Null is rejected here. The field still starts out null, so LoadMessageTemplate
				// returns null until both resource properties are set.
				Check.ArgumentNotNull(value, "MessageTemplateResourceName");
				_messageTemplateResourceName = value;
			}
		}

		/// <summary>
		/// Gets/sets the message template resource type.
		/// </summary>
		public Type MessageTemplateResourceType
		{
			get { return _messageTemplateResourceType; }
			set
			{
				Check.ArgumentNotNull(value, "MessageTemplateResourceType");
				_messageTemplateResourceType = value;
			}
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
		/// Create the validator.
		/// </summary>
		/// <returns>Created validator instance.</returns>
		public Validator CreateValidator(Type targetType, Type validatorType)
		{
			// Settings are copied only after the derived class builds the validator. A null
			// validator is returned as is.
			Validator newValidator = DoCreateValidator(targetType, validatorType);
			if (newValidator != null)
			{
				// A null template makes the validator fall back to its own DefaultMessageTemplate.
				newValidator.MessageTemplate = LoadMessageTemplate ();
				newValidator.Environment = Environment;
				newValidator.BusinessEvent = BusinessEvent;
				newValidator.SeverityLevel = SeverityLevel;
			}
			return newValidator;
		}

		#region Protected/private members

		/// <summary>
		/// Create the validator.
		/// </summary>
		/// <returns>Created validator instance.</returns>
		protected abstract Validator DoCreateValidator(Type targetType, Type validatorType);

		/// <summary>
		/// Load the message template.
		/// </summary>
		/// <returns>The loaded message template, or null if no resource is specified.</returns>
		protected internal string LoadMessageTemplate()
		{
			// Name and type are both required. If either is missing, the validator keeps its
			// default template.
			if (MessageTemplateResourceName != null &&
			    MessageTemplateResourceType != null)
			{
				return ResourceStringLoader.LoadString<MyResourceManager>(MessageTemplateResourceType, MessageTemplateResourceName);
			}

			return null;
		}

		/// <summary>
		/// Convert the specified value to a <see cref="IComparable"/> instance.
		/// </summary>
		/// <param name="boundType">The type of the bound value.</param>
		/// <param name="bound">The bound value.</param>
		/// <param name="boundParameter">The name of the bound parameter.</param>
		/// <returns>The <see cref="IComparable"/> instance.</returns>
		protected IComparable ConvertBound(Type boundType, string bound, string boundParameter)
		{
			Check.ArgumentNotNull(boundType, "boundType");

			// For a generic type such as int?, the first generic argument (int) is checked and
			// parsed.
			if (ReflectionTools.IsGenericType(boundType))
			{
				boundType = ReflectionTools.GetGenericArguments(boundType)[0];
			}

			// The type check runs before the null test, so an unusable bound type throws even when
			// no bound is given.
			if (!ReflectionTools.IsAssignableFrom(typeof(IComparable), boundType))
			{
				throw new ArgumentException(ValidationMessages.E0010, "boundType");
			}

			// A null bound string means no bound, and it is returned as null.
			if (bound == null)
			{
				return null;
			}

			IComparable comparable;
			if (boundType == typeof(DateTime))
			{
				try
				{
					// The bound must use the sortable "s" pattern (yyyy-MM-ddTHH:mm:ss) in the
					// invariant culture. Any other layout becomes an ArgumentException naming the
					// parameter.
					comparable = DateTime.ParseExact(
						bound, "s", CultureInfo.InvariantCulture);
				}
				catch (FormatException ex)
				{
					throw new ArgumentException(
						string.Format(
							CultureInfo.InvariantCulture,
							ValidationMessages.E0011,
							boundParameter), ex);
				}
			}
			else if (boundType == typeof(TimeSpan))
			{
				try
				{
					// This is parsed with the invariant culture, so "01:30:00" gives 90 minutes
					// regardless of device settings.
					comparable = TimeSpan.Parse(
						bound, CultureInfo.InvariantCulture);
				}
				catch (Exception ex)
				{
					throw new ArgumentException(
						string.Format(
							CultureInfo.InvariantCulture,
							ValidationMessages.E0012,
							boundParameter), ex);
				}
			}
			else
			{
				try
				{
					// All other types go through invariant conversion, so "10" becomes 10 for int.
					// Any conversion failure is rethrown as an ArgumentException.
					comparable = Convert.ChangeType(bound, boundType, CultureInfo.InvariantCulture) as IComparable;
				}
				catch (Exception ex)
				{
					throw new ArgumentException(
						string.Format(
							CultureInfo.InvariantCulture,
							ValidationMessages.E0012,
							boundParameter), ex);
				}
			}

			return comparable;
		}
		#endregion

		private BusinessEvents _businessEvent = BusinessEvents.All;
		private Environments _environment = Environments.All;
		private string _messageTemplateResourceName;
		private Type _messageTemplateResourceType;
		private SeverityType _severityLevel;
	}
}
