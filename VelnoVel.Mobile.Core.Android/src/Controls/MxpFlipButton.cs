using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace VelnoVel.Mobile.Core.Controls
{
    /// <summary>
    /// A show/hide toggle button: every click flips it (its icon turns upside down) before the click goes on.
    /// </summary>
    [Register("velnovel.mobile.core.controls.MxpFlipButton")]
    public class MxpFlipButton : Button
    {
        public MxpFlipButton(Context context) : this(context, null)
        {
        }

        public MxpFlipButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected MxpFlipButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public bool IsFlipped { get; private set; }

        public override bool PerformClick()
        {
            IsFlipped = !IsFlipped;
            Rotation = IsFlipped ? 180f : 0f;
            return base.PerformClick();
        }
    }
}
