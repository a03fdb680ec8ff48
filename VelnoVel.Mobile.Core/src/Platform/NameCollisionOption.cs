/*
 * Clash handling for file rename and move; unlike CreationCollisionOption, it has no OpenIfExists
 * member.
 */
namespace VelnoVel.Mobile.Core.Platform
{
    public enum NameCollisionOption
    {
        GenerateUniqueName,
		ReplaceExisting,
		FailIfExists,
    }
}
