namespace VelnoVel.Mobile.Core
{
	/// <summary>
	/// A set of registrations loaded into the container in one go.
	/// </summary>
	public abstract class IoCModuleBase
	{
		protected abstract void Load(IDependencyContainerBuilder builder);

		internal void LoadInternal(IDependencyContainerBuilder builder)
		{
			Load(builder);
		}
	}
}
