/*
 * Page indicator contract: it is itself a ViewPager page-change listener, attaches to a ViewPager,
 * and can forward events to another listener.
 */
using AndroidX.ViewPager.Widget;

namespace VelnoVel.Mobile.Core.Controls
{
    public interface IMxpPageIndicator : ViewPager.IOnPageChangeListener
    {
        void SetViewPager(ViewPager view);
        void SetViewPager(ViewPager view, int initialPosition);
        int CurrentItem { get; set; }
        void SetOnPageChangeListener(ViewPager.IOnPageChangeListener listener);
        void NotifyDataSetChanged();
    }
}
