using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Resources;
using VelnoVel.Core;
using VelnoVel.Core.Validations;

namespace VelnoVel.Mobile.Core.Models
{
    /// <summary>
    /// Validates a model with the client-side validation rules and keeps its error messages by property name, for views
    /// to bind to ("Validator[Description]"). A property of the model is validated again whenever it changes.
    /// </summary>
    public class BindableValidator : INotifyPropertyChanged
    {
        /// <summary>
        /// Index key that gives every error message of the model.
        /// </summary>
        public const string AllErrors = "AllErrors";

        private const string IndexerName = "Item[]";

        public BindableValidator(object target, TranslateErrorOptions options)
        {
            Check.ArgumentNotNull(target, nameof(target));
            Target = target;
            Options = options;
            Errors = new Dictionary<string, List<string>>();
            if (target is INotifyPropertyChanged bindable)
            {
                bindable.PropertyChanged += OnTargetPropertyChanged;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Error messages by property name; errors of the model as a whole are under the empty name.
        /// </summary>
        public Dictionary<string, List<string>> Errors { get; }

        public IBindableValidatorListener Listener { get; set; }

        public TranslateErrorOptions Options { get; }

        public object Target { get; }

        /// <summary>
        /// The property's error messages, one a line, or null when it has none; AllErrors gives all of them.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                var messages = propertyName == AllErrors
                    ? Errors.Values.SelectMany(list => list).ToList()
                    : Errors.TryGetValue(propertyName ?? string.Empty, out var list) ? list : new List<string>();
                return messages.Count == 0 ? null : string.Join(Environment.NewLine, messages);
            }
        }

        /// <summary>
        /// Validates the whole model and replaces all errors with the result.
        /// </summary>
        public Notification Validate()
        {
            var context = ValidationContext.ForClient(Target);
            Listener?.OnValidate(context);

            var results = new Notification();
            Validation.Instance.TryValidate(context, results);
            Translate(results);

            Errors.Clear();
            foreach (var error in results.Where(item => item.Severity == SeverityType.Error))
            {
                Add(MemberOf(error), error.Message);
            }
            RaiseErrorsChanged();
            return results;
        }

        /// <summary>
        /// Validates one property of the model and replaces that property's errors with the result.
        /// </summary>
        public Notification ValidateProperty(string propertyName)
        {
            var results = new Notification();
            var property = Target.GetType().GetProperty(propertyName);
            if (property == null || !property.CanRead || property.GetIndexParameters().Length > 0)
            {
                return results;
            }

            var context = ValidationContext.ForClient(Target, propertyName);
            Listener?.OnValidateProperty(context);
            Validation.Instance.TryValidateProperty(property.GetValue(Target), context, results);
            Translate(results);

            Errors.Remove(propertyName);
            foreach (var error in results.Where(item => item.Severity == SeverityType.Error))
            {
                Add(propertyName, error.Message);
            }
            RaiseErrorsChanged();
            return results;
        }

        private void Add(string propertyName, string message)
        {
            if (!Errors.TryGetValue(propertyName, out var messages))
            {
                Errors[propertyName] = messages = new List<string>();
            }
            messages.Add(message);
        }

        private static string MemberOf(NotificationItem item)
        {
            return (item as ValidationResult)?.MemberName ?? string.Empty;
        }

        private void OnTargetPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.PropertyName))
            {
                ValidateProperty(e.PropertyName);
            }
        }

        private void RaiseErrorsChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Errors)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(IndexerName));
        }

        /// <summary>
        /// Rebuilds each message from its template with the template keys (member names) put through the options.
        /// </summary>
        private void Translate(Notification results)
        {
            if (Options == null)
            {
                return;
            }

            foreach (var item in results.Where(item => !string.IsNullOrEmpty(item.MessageTemplate) && !string.IsNullOrEmpty(item.MessageTemplateKeys)))
            {
                var keys = item.MessageTemplateKeys.Split(';').Select(key => (object)Options.Translate(key)).ToArray();
                try
                {
                    item.Message = string.Format(CultureInfo.CurrentCulture, item.MessageTemplate, keys);
                }
                catch (FormatException)
                {
                    // A template that does not take these keys keeps the message it was built with.
                }
            }
        }
    }

    /// <summary>
    /// Where the names in validation messages are looked up: a member name is shown as the resource text stored under
    /// the name itself or under "Label" + name, else as the name.
    /// </summary>
    public class TranslateErrorOptions
    {
        public TranslateErrorOptions(ResourceManager resourceManager)
        {
            ResourceManager = resourceManager;
        }

        public ResourceManager ResourceManager { get; }

        public string Translate(string key)
        {
            if (ResourceManager == null || string.IsNullOrEmpty(key))
            {
                return key;
            }

            try
            {
                return ResourceManager.GetString(key) ?? ResourceManager.GetString("Label" + key) ?? key;
            }
            catch (MissingManifestResourceException)
            {
                return key;
            }
        }
    }
}
