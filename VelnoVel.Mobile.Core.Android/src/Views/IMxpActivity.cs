/*
 * Declares the activity-side view contract. It combines AppCompat, MvvmCross layout-inflater and
 * binding-context ownership, and start-for-result support with a navigation drawer, an AndroidX
 * Toolbar, a suspended flag and presentation-hint handling.
 */
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.Widget;
using Java.Interop;
using VelnoVel.Mobile.Core.Tasks;
using VelnoVel.Mobile.Core.ViewModels;
using System.Runtime.Versioning;

using VelnoVel.Mobile.Core.Views;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
namespace VelnoVel.Mobile.Core.Views
{
  public interface IMxpActivity : IAppCompat, IMxpView, IMvxLayoutInflaterHolder, IMvxBindingContextOwner, IMxpStartActivityForResult
  {
    IMxpNavigationDrawer Drawer { get; }

    Toolbar Toolbar { get; }
    bool IsSuspended { get; }
    void ChangePresentation(IMxpPresentationHint hint);
  }
}
