/*
 * Bundles the operation context, the asset lookup criteria and the lookup options into one object,
 * set once in the constructor and exposed only through getter-only properties.
 */
namespace VelnoVel.Mobile.WorkManager.Commands
{
    using Core;
    using Models;

    public class AssetLookupOnlineCommandContext
    {
        public AssetLookupOnlineCommandContext(IOperationContext<WorkManagerContext> operation, AssetLookupCriteria criteria,
            LookupOptions options)
        {
            Operation = operation;
            Criteria = criteria;
            Options = options;
        }

        public AssetLookupCriteria Criteria { get; }
        public IOperationContext<WorkManagerContext> Operation { get; }
        public LookupOptions Options { get; }
    }
}
