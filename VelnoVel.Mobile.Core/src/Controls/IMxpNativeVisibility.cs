/*
 * Maps an MvvmCross visibility value to a native visibility object, either directly or inverted.
 */
namespace VelnoVel.Mobile.Core.Controls
{
    using MvvmCross.UI;

    public interface IMxpNativeVisibility
	{
		object ToNative(MvxVisibility visibility);

		object ToInverseNative(MvxVisibility visibility);
	}
}
