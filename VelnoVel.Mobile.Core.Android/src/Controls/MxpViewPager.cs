/*
 * Lets paging by touch be switched off. While IsPagingSuspended is true, both touch hooks return
 * false without calling the ViewPager base, so swipes are neither intercepted nor move pages. Page
 * changes set from code still work.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.ViewPager.Widget;

namespace VelnoVel.Mobile.Core.Controls
{
    /// <summary>
    /// A view pager whose swiping can be suspended (pages still change from code).
    /// </summary>
    [Register("velnovel.mobile.core.controls.MxpViewPager")]
    public class MxpViewPager : ViewPager
    {
        public MxpViewPager(Context context) : base(context)
        {
        }

        public MxpViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected MxpViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public bool IsPagingSuspended { get; set; }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // Because of the short-circuit, the base call is skipped entirely while suspended, so
            // the pager does not track the gesture at all.
            return !IsPagingSuspended && base.OnInterceptTouchEvent(ev);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            return !IsPagingSuspended && base.OnTouchEvent(e);
        }
    }
}
