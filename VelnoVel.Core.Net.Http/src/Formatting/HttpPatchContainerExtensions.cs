/*
 * Each helper appends one operation to the container's list and returns the same container, so
 * calls chain and operations keep call order: NewAddOperation("name",
 * "x").NewRemoveOperation("age", null) yields an add, then a remove.
 */
namespace VelnoVel.Core.Net.Http.Formatting
{
    public static class HttpPatchContainerExtensions
    {
        /// <summary>
        /// The property argument becomes the operation's path.
        /// </summary>
        public static HttpPatchContainer NewAddOperation(this HttpPatchContainer container, string property, object value)
        {
            container.Operations.Add(new HttpPatchOperation(OperationType.Add, property, value));

            return container;
        }

        public static HttpPatchContainer NewRemoveOperation(this HttpPatchContainer container, string property, object value)
        {
            container.Operations.Add(new HttpPatchOperation(OperationType.Remove, property, value));

            return container;
        }

        public static HttpPatchContainer NewReplaceOperation(this HttpPatchContainer container, string property, object value)
        {
            container.Operations.Add(new HttpPatchOperation(OperationType.Replace, property, value));

            return container;
        }
    }
}
