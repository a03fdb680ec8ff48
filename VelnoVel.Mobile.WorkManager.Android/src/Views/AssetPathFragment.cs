/*
 * Shows a dialog inflated from the fragment_new_location layout through BindingInflate, with its
 * view model read as IAssetPathViewModel. When the activity is created, the dialog fades in and
 * dims what lies behind it by 0.15. On each resume it is stretched to full height, pinned to the
 * top-right edge and titled from the view model's PathTitle.
 */
using Android.OS;
using Android.Views;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.ViewModels;
using System;

namespace VelnoVel.Mobile.WorkManager.Views
{
  [Android.Runtime.RegisterAttribute("velnovel.mobile.workmanager.views.AssetPathFragment")]
  public class AssetPathFragment : VelnoVel.Mobile.Core.Views.Fragments.MxpDialogFragment
  {
    public AssetPathFragment() : base()
    {
    }

    public AssetPathFragment(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    public IAssetPathViewModel AssetPathViewModel
    {
      get
      {
        return ViewModel as IAssetPathViewModel;
      }
    }

    public override void OnActivityCreated(Android.OS.Bundle savedInstanceState)
    {
      base.OnActivityCreated(savedInstanceState);
      this.Animate(Resource.Animation.fade_in).DimBackground(0.15f);
    }

    public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
    {
      return BindingInflate(Resource.Layout.fragment_new_location, inflater, container, false);
    }

    public override void OnResume()
    {
      // Height, gravity and title are set before base.OnResume runs. If the view model is not an
      // IAssetPathViewModel, the title is null.
      this.MatchParentHeight().SetGravityTopRightEdge().SetTitle(AssetPathViewModel?.PathTitle);
      base.OnResume();
    }
  }
}
