// Stand-in for Mono.Android (Android host): the framework's own (deprecated) Fragment; the app only names it in a using alias.
namespace Android.App
{
    public class Fragment : Java.Lang.Object
    {
    }
}
