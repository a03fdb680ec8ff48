/*
 * Card view contract: a binding-context owner with a settable DataContext.
 */
using MvvmCross.Binding.BindingContext;

namespace VelnoVel.Mobile.Core.Controls
{
    public interface IMxpCardView : IMvxBindingContextOwner
    {
		object DataContext { get; set; }
    }
}
