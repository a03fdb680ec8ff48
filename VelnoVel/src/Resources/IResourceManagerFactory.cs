/*
 * Declares a parameterless factory method that produces a ResourceManager.
 */
using System.Resources;
namespace VelnoVel.Resources
{
	public interface IResourceManagerFactory
	{
		ResourceManager Create();
	}
}
