/*
 * Choices for what IFolder's create methods do when the desired name already exists.
 */
namespace VelnoVel.Mobile.Core.Platform
{
    public enum CreationCollisionOption
    {
        GenerateUniqueName,
	    ReplaceExisting,
	    FailIfExists,
        OpenIfExists
    }
}
