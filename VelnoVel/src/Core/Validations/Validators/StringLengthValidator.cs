using System.Globalization;
using VelnoVel.Core.Resources;


namespace VelnoVel.Core.Validations.Validators
{
	/// <summary>
	/// Represents a <see cref="Validator{T}"/> instances that checks if a target string
	///  is contained inside the specified upper and lower bound string values.
	/// </summary>
	public class StringLengthValidator : Validator<string>
	{
		private readonly RangeChecker<int> _rangeChecker;

		/// <summary>
		/// Initializes a new instance of the <see cref="StringLengthValidator"/> class with a
		///  lower bound and upper bound value.
		/// </summary>
		/// <param name="lowerBound"><para>The lower bound allowed for a valid string.</para>
		///  <para>This value can be a null reference indicating that there is no lower bound limit.</para>
		///  </param>
		/// <param name="upperBound">The upper bound allowed for a valid string.</param>
		public StringLengthValidator(int? lowerBound, int upperBound)
			: this(lowerBound, upperBound, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StringLengthValidator"/> class with a
		///  lower bound, an upper bound and an error message template.
		/// </summary>
		/// <param name="lowerBound"><para>The lower bound allowed for a valid string.</para>
		///  <para>This value can be a null reference indicating that there is not lower lound limit.</para>
		///  </param>
		/// <param name="upperBound">The upper bound allowed for a valid string.</param>
		/// <param name="messageTemplate">Template used when a <see cref="NotificationItem"/> item is logged.</param>
		public StringLengthValidator(int? lowerBound, int upperBound, string messageTemplate)
			: base(messageTemplate)
		{
			// With no lower bound, 0 is only a placeholder, because the lower side is Ignore.
			// MinimumLength still reports 0 in that case.
			if (lowerBound != null)
			{
				_rangeChecker = new RangeChecker<int>(
					lowerBound.Value, RangeBoundaryType.Inclusive, upperBound, RangeBoundaryType.Inclusive);
			}
			else
			{
				_rangeChecker = new RangeChecker<int>(0, RangeBoundaryType.Ignore, upperBound, RangeBoundaryType.Inclusive);
			}
		}

		/// <summary>
		/// Gets the upper bound allowed for a valid string.
		/// </summary>
		public int MaximumLength
		{
			get { return _rangeChecker.UpperBound; }
		}

		/// <summary>
		/// Gets the lower bound allowed for a valid string.
		/// </summary>
		public int MinimumLength
		{
			get { return _rangeChecker.LowerBound; }
		}

		/// <summary>
		/// Default message template used when no custom template is specified for logging a
		///  <see cref="NotificationItem"/> item.
		/// </summary>
		protected override string DefaultMessageTemplate
		{
			get
			{
				// The default template must match the arguments FormatMessage passes. With no
				// lower bound it passes member name and upper bound; otherwise it passes member
				// name, lower and upper bound.
				if (_rangeChecker.LowerBoundType == RangeBoundaryType.Ignore)
				{
					return ValidationMessages.E5011;
				}
				return ValidationMessages.E5007;
			}
		}

		/// <summary>
		/// Performs the validation.
		/// </summary>
		/// <param name="value">The value to validate.</param>
		/// <param name="context">The <see cref="ValidationContext"/> instances that contains all the needed information to perform the validation.</param>
		/// <param name="results">The <see cref="Notification"/> used to log the result of the validation.</param>
		/// <returns>Returns false if the validation fails; otherwise, returns true.</returns>
		protected override bool DoValidate(string value, ValidationContext context, Notification results)
		{
			bool isValid = true;
			// A null string always passes. Length is measured after trimming, so "  ab  " counts
			// as 2 and a whitespace-only string counts as 0.
			if (value != null)
			{
				if (!_rangeChecker.IsInRange(value.Trim().Length))
				{
					results.Add(
						LogValidationResult(
							FormatMessage(context.MemberName),
							context.Target,
							context.MemberName));
					isValid = false;
				}
			}
			return isValid;
		}

		/// <summary>
		/// Formats the target's name using the provided template.
		/// </summary>
		/// <param name="memberName">The target's name.</param>
		/// <returns>Returns a string containing the target's name formatted with the provided template.</returns>
		protected override string FormatMessage(string memberName)
		{
			// A custom template must take the same argument count as the default one it replaces:
			// two arguments with no lower bound, three with one.
			if (_rangeChecker.LowerBoundType != RangeBoundaryType.Ignore)
			{
				return string.Format(
					CultureInfo.CurrentCulture,
					MessageTemplate,
					memberName,
					_rangeChecker.LowerBound,
					_rangeChecker.UpperBound);
			}
			return string.Format(
				CultureInfo.CurrentCulture, MessageTemplate, memberName,
				_rangeChecker.UpperBound);
		}

		/// <summary>
		/// Gets a string containing the values that are used by the validator in the message template.
		///  The values are separated by the ';' characted (CONCEPTUAL MODEL OF VALIDATION: CORE 1.0 - TABLE F.3).
		/// </summary>
		/// <param name="memberName">The name of the target.</param>
		/// <returns>Returns the names separated by ';'.</returns>
		protected override string GetMessageTemplateKeys(string memberName)
		{
			// The key order must follow the argument order used in FormatMessage, for example
			// "Name;2;5" for bounds 2 and 5, or "Name;5" with no lower bound.
			if (_rangeChecker.LowerBoundType != RangeBoundaryType.Ignore)
			{
				return memberName + ";" + _rangeChecker.LowerBound.ToString() + ";"
					+ _rangeChecker.UpperBound.ToString();
			}
			return memberName + ";" + _rangeChecker.UpperBound.ToString();
		}
	}
}
