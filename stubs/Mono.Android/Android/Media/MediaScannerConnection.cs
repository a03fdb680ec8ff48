// Stand-in for Mono.Android (Android host): the Android.Media namespace (imported by the app; none of its members is called).
namespace Android.Media
{
    public static class MediaScannerConnection
    {
    }
}
