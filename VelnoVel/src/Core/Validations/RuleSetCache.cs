/*
 * Stores built rule sets keyed by RuleSetScope, whose equality combines project id and target
 * type; every method forwards to a ThreadSafeDictionary field.
 */
namespace VelnoVel.Core.Validations
{
  public class RuleSetCache : IRuleSetCache
  {
		private readonly ThreadSafeDictionary<RuleSetScope, RuleSet> _ruleSets =
			new ThreadSafeDictionary<RuleSetScope, RuleSet>();

    public void Add(RuleSetScope scope, RuleSet set)
    {
      _ruleSets.Add(scope, set);
    }

    public void Clear()
    {
      _ruleSets.Clear();
    }

    public bool Contains(RuleSetScope scope)
    {
      return _ruleSets.ContainsKey(scope);
    }

    public bool TryGet(RuleSetScope scope, out RuleSet set)
    {
      return _ruleSets.TryGetValue(scope, out set);
    }
  }
}
