/*
 * Immutable key of a project id and target type, compared by value so equal scopes find the same
 * cached rule set; the hash is computed once in the constructor.
 */
using System;

namespace VelnoVel.Core.Validations
{
  public class RuleSetScope : IEquatable<RuleSetScope>
  {
		private readonly int _hashCode;
    private readonly long _projectId;
    private readonly Type _target;

    public RuleSetScope(long projectId, Type target)
    {
      Check.ArgumentNotNull(target, "target");

      _hashCode = 0;
      _projectId = projectId;
      _target = target;
      // The product is cast to int, dropping high bits of large ids, then xored with the type's
      // hash; e.g. project 1 gives 397 ^ the type hash.
      _hashCode = (int)(_projectId * 397) ^ _target.GetHashCode();
    }

    public bool Equals(RuleSetScope other)
    {
      if (other == null)
      {
        return false;
      }
      if (ReferenceEquals(this, other))
      {
        return true;
      }
      return other.ProjectId == ProjectId && Equals(other.Target, Target);
    }

    public long ProjectId
    {
      get { return _projectId; }
    }

    public Type Target
    {
      get { return _target; }
    }

    /// <summary>
    /// Keeps the project id with a different target.
    /// </summary>
    public virtual RuleSetScope Clone(Type target)
    {
      return new RuleSetScope(ProjectId, target);
    }

    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }
      if (ReferenceEquals(this, obj))
      {
        return true;
      }
      return Equals(obj as RuleSetScope);
    }

    public override int GetHashCode()
    {
      return _hashCode;
    }
  }
}
