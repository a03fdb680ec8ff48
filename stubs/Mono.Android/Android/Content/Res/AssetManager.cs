// Stand-in for Mono.Android (Android host): AssetManager reads files embedded as "assets/<path>" in the app
// assemblies, else from <data folder>/assets/<path>.
using System.IO;
using Android.App;

namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();

        private AssetManager()
        {
        }

        public Stream Open(string fileName)
        {
            foreach (var assembly in ResourceTable.AppAssemblies())
            {
                var stream = assembly.GetManifestResourceStream("assets/" + fileName);
                if (stream != null)
                    return stream;
            }

            var path = Path.Combine(HostDevice.DataDir, "assets", fileName);
            if (File.Exists(path))
                return File.OpenRead(path);
            throw new Java.IO.FileNotFoundException(fileName);
        }
    }
}
