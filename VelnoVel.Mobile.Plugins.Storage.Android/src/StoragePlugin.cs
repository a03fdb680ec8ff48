/*
 * Plugs storage into the app's container: Load installs StoragePluginIoCModule, whose own Load
 * binds IDbStore as a singleton DbStore built over the Android SQLiteDbFactory.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Core.Plugins;

namespace VelnoVel.Mobile.Plugins.Storage
{
    public class StoragePlugin : IMxpPlugin
    {
        #region Methods
        public void Configure(IMxpPluginConfiguration configuration)
        {
        }

        public void Load()
        {
            Mxp.IoC.LoadModule<StoragePluginIoCModule>();
        }
        #endregion
    }

    internal class StoragePluginIoCModule : IoCModuleBase
    {
        protected override void Load(IDependencyContainerBuilder builder)
        {
            // The lambda resolves IFileSystem only when IDbStore is resolved, so IFileSystem must
            // be registered before then.
            builder.RegisterSingleton<IDbStore>(ctx =>
            {
                return new DbStore(new SQLiteDbFactory(ctx.Resolve<IFileSystem>()));
            });
        }
    }
}
