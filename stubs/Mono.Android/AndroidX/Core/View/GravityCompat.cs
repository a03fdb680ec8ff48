// Stand-in for AndroidX.Core (Android host): GravityCompat constants.
namespace AndroidX.Core.View
{
    public static class GravityCompat
    {
        public const int Start = 8388611;
        public const int End = 8388613;
    }
}
