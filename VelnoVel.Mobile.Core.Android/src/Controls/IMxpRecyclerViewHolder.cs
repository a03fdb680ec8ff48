/*
 * View holder contract: bindable, with an id, a data context, and hooks for window attach, detach
 * and recycling.
 */
using MvvmCross.Binding.BindingContext;

namespace VelnoVel.Mobile.Core.Controls
{
    public interface IMxpRecyclerViewHolder : IMvxBindingContextOwner
    {
        int Id { get; set; }

		object DataContext { get; set; }

        void OnAttachedToWindow();

        void OnDetachedFromWindow();

        void OnViewRecycled();
    }
}
