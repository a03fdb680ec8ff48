/*
 * Caches one RuleSet per RuleSetScope, with add, contains, try-get lookup and clear.
 */
namespace VelnoVel.Core.Validations
{
    public interface IRuleSetCache
    {
        void Add(RuleSetScope scope, RuleSet set);
        void Clear();
        bool Contains(RuleSetScope scope);
        bool TryGet(RuleSetScope scope, out RuleSet set);
    }
}
