/*
 * Plugin entry point: Load registers the auth services by loading IoCAuthModule into the
 * container, ConfigureResources registers the AppResources strings with the resource registry, and
 * Configure does nothing.
 */
#region Using Directives

using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Plugins;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Plugins.Auth.Resources;

#endregion

namespace VelnoVel.Mobile.Plugins.Auth
{
	/// <exclude />
	public class AuthPluginLoader : IMxpPluginLoader
	{
		#region Public Methods and Operators

		/// <exclude />
		public void Configure(IMxpPluginConfiguration configuration)
		{
		}

		/// <exclude />
		public void Load(IMxpPluginPlatformLoader pluginLoader)
		{
			Mxp.IoC.LoadModule<IoCAuthModule>();
		}

		#endregion

        public void ConfigureResources(IResourceLoaderRegistry registry)
        {
            registry.AddResourceLoader<AppResources>(new ResourceLoaderAdapter(AppResources.ResourceManager));
        }
	}
}
