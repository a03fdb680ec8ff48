// Stands in for MvvmCross 6: MvvmCross.UI visibility, the MvvmCross.Plugin configuration marker, and the namespaces
// MvvmCross.Navigation and MvvmCross.ViewModels that portable code imports without using a type from them.
namespace MvvmCross.UI
{
    public enum MvxVisibility
    {
        Visible,
        Collapsed,
        Hidden
    }

    public static class MvxVisibilityExtensions
    {
        /// <summary>
        /// Visible becomes Collapsed; Collapsed and Hidden become Visible.
        /// </summary>
        public static MvxVisibility Inverse(this MvxVisibility visibility)
        {
            return visibility == MvxVisibility.Visible ? MvxVisibility.Collapsed : MvxVisibility.Visible;
        }
    }
}

namespace MvvmCross.Plugin
{
    public interface IMvxPluginConfiguration
    {
    }
}

namespace MvvmCross.Navigation
{
    internal static class NamespaceMarker
    {
    }
}

namespace MvvmCross.ViewModels
{
    internal static class NamespaceMarker
    {
    }
}
