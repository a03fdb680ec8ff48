// Stand-in for Mono.Android (Android host): the soft keyboard (there is none; its shown/hidden state is kept).
using System;

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2
    }

    public enum ShowFlags
    {
        Implicit = 1,
        Forced = 2
    }

    [Flags]
    public enum ImeAction
    {
        ImeNull = 0,
        Unspecified = 0,
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6,
        Previous = 7
    }

    public class InputMethodManager : Java.Lang.Object
    {
        internal static readonly InputMethodManager Instance = new InputMethodManager();

        private InputMethodManager()
        {
        }

        /// <summary>True while the (imaginary) soft keyboard is shown.</summary>
        public bool IsAcceptingText { get; private set; }

        public bool HideSoftInputFromWindow(Java.Lang.Object windowToken, HideSoftInputFlags flags)
        {
            var was = IsAcceptingText;
            IsAcceptingText = false;
            return was;
        }

        public bool ShowSoftInput(View view, ShowFlags flags)
        {
            IsAcceptingText = view != null;
            // Always true; Android's ShowSoftInput returns false when the request could not be
            // made.
            return true;
        }

        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) => IsAcceptingText = !IsAcceptingText;
    }
}
