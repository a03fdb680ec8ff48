using Android.Views;
using MvvmCross.Platforms.Android.Binding.Views;

namespace VelnoVel.Mobile.Core.Views
{
    /// <summary>
    /// Hands a binding context the inflater it inflates layouts with.
    /// </summary>
    public class MxpLayoutInflaterHolder : IMvxLayoutInflaterHolder
    {
        public MxpLayoutInflaterHolder(LayoutInflater layoutInflater)
        {
            LayoutInflater = layoutInflater;
        }

        public LayoutInflater LayoutInflater { get; }
    }
}
