/*
 * Maps the SyneDex auth, identity and connection service interfaces to their concrete classes in
 * the dependency container; AuthPluginLoader.Load loads this module.
 */
#region Using Directives

using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Plugins.Auth.Services;

#endregion

namespace VelnoVel.Mobile.Plugins.Auth
{
	/// <exclude />
	public class IoCAuthModule : IoCModuleBase
	{
		#region Override Methods

		/// <exclude />
		protected override void Load(IDependencyContainerBuilder builder)
		{
			builder.Register<ISyneDexAuthService, SyneDexAuthService>();
			builder.Register<ISyneDexIdentityService, SyneDexIdentityService>();
			builder.Register<ISyneDexConnectionService, SyneDexConnectionService>();
		}

		#endregion
	}
}
