namespace VelnoVel.Core.Validations
{
    using System;

    /// <summary>
    /// Only one per class and not inherited, so each metadata class names exactly one target type
    /// directly.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ValidationMetadataAttribute : Attribute
    {
        public ValidationMetadataAttribute(Type metadataFor)
        {
            MetadataFor = metadataFor;
            // The generic project id, 0, marks rules that apply to every project.
            ProjectId = Validation.GenericProjectId;
        }

        public ValidationMetadataAttribute(Type metadataFor, long projectId)
        {
            MetadataFor = metadataFor;
            ProjectId = projectId;
        }

        /// <summary>
        /// Metadata class will reference properties this type.  It will not validate the metadata itself.
        /// </summary>
        public Type MetadataFor { get; private set; }

        /// <summary>
        /// If avaliable, the project this metadata is for
        /// </summary>
        public long ProjectId { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class IgnoreValidationAttribute : Attribute
    {
    }
}
