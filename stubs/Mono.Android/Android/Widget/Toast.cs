// Stand-in for Mono.Android (Android host): Toast. Show() records the text in HostDevice.Toasts.
using Android.Content;

namespace Android.Widget
{
    /// <summary>
    /// Toast keeps its text and duration; Cancel does nothing here, while on Android it hides a
    /// shown toast.
    /// </summary>
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast : Java.Lang.Object
    {
        private Toast(Context context, string text, ToastLength duration)
        {
            Text = text;
            Duration = duration;
        }

        public string Text { get; private set; }

        public ToastLength Duration { get; set; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context, text, duration);

        public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration) => new Toast(context, text?.ToString(), duration);

        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context, context.Resources.GetString(resId), duration);

        public void SetText(string text) => Text = text;

        public void Show() => Android.App.HostDevice.Record(Android.App.HostDevice.Toasts, this);

        public void Cancel()
        {
        }

        public override string ToString() => Text;
    }
}
