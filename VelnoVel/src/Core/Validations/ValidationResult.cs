/*
 * Validation message that records which object and member it concerns. The serialized fields carry
 * the member name, the object's type name and a tracking id, while the object itself and EntityId
 * are left out of serialization.
 */
using System.Runtime.Serialization;

namespace VelnoVel.Core.Validations
{
    public class ValidationResult : NotificationItem
    {
        private object _objectInstance;

        public ValidationResult(string message, SeverityType severity) : base(message, severity)
        {
        }

        public ValidationResult(string message, SeverityType severity, ValidationContext context)
            : base(message, severity)
        {
            // Copies the context's values at construction, so later reassignments on that context
            // do not change this result.
            MemberName = context.MemberName;
            ObjectInstance = context.Target;
        }

        public ValidationResult(string message, SeverityType severity, object instance) : base(message, severity)
        {
            ObjectInstance = instance;
        }

        public ValidationResult(string message, SeverityType severity, object instance, string memberName)
            : base(message, severity)
        {
            MemberName = memberName;
            ObjectInstance = instance;
        }

        [DataMember(Name = "MemberName")]
        public string MemberName { get; set; }

        [IgnoreDataMember]
        public object ObjectInstance
        {
            get { return _objectInstance; }
            set
            {
                _objectInstance = value;
                // Keeps TypeName in step with the instance, so a Customer object yields
                // "Customer", and setting null clears TypeName as well.
                if (_objectInstance != null)
                    TypeName = _objectInstance.GetType().Name;
                else
                    TypeName = null;
            }
        }

        [DataMember(Name = "TypeName")]
        public string TypeName { get; set; }

        [DataMember(Name = "TrackingId")]
        public long? TrackingId { get; set; }

        [IgnoreDataMember]
        public long? EntityId { get; set; }
    }
}
