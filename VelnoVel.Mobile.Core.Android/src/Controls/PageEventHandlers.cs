/*
 * Delegate types for the three ViewPager page events, each taking the sender and the matching
 * ViewPager event-args type.
 */
using static AndroidX.ViewPager.Widget.ViewPager;

namespace VelnoVel.Mobile.Core.Controls
{
	public delegate void PageScrollStateChangedEventHandler(object sender, PageScrollStateChangedEventArgs args);

	public delegate void PageScrolledEventHandler(object sender, PageScrolledEventArgs args);

	public delegate void PageSelectedEventHandler(object sender, PageSelectedEventArgs args);
}
