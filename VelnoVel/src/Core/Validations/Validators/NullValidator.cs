namespace VelnoVel.Core.Validations.Validators
{
	/// <summary>
	/// Special validator that performs no validation.
	/// </summary>
	public class NullValidator : Validator
	{
		/// <summary>
		/// Construct a new <see cref="NullValidator"/> instance.
		/// </summary>
		/// <param name="messageTemplate">The message template for this validator.</param>
		public NullValidator(string messageTemplate) : base(messageTemplate)
		{
		}

		/// <summary>
		/// Default message if none are provided.
		/// </summary>
		protected override string DefaultMessageTemplate
		{
			// An empty template is enough because this validator never logs a result.
			get { return string.Empty; }
		}

		/// <summary>
		/// Perform the actual validation check on the value.
		/// </summary>
		/// <param name="value">The value to validate.</param>
		/// <param name="context">Contextual information for the validation to execute.</param>
		/// <param name="results">Notification instance to log any validation error.</param>
		/// <returns>Returns true always.</returns>
		protected internal override bool DoValidate(object value, ValidationContext context, Notification results)
		{
			// This always passes. Called through Validate, the outcome is true whether or not
			// CanExecute allows it.
			return true;
		}
	}
}
