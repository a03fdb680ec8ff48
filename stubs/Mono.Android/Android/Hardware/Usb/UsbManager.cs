// Stand-in for Mono.Android (Android host): the Android.Hardware.Usb namespace (imported by the app; none of its members is called).
namespace Android.Hardware.Usb
{
    public class UsbManager : Java.Lang.Object
    {
    }
}
