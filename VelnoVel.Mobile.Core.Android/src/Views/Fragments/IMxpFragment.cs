/*
 * Declares a fragment-style view that also owns an MvvmCross binding context and is disposable,
 * adding a view-model tag, back-press handling and presentation-hint changes.
 */
using System;
using Android.OS;
using Android.Runtime;
using Java.Interop;
using System.Runtime.Versioning;

using VelnoVel.Mobile.Core.Views;

using VelnoVel.Mobile.Core.ViewModels;

using MvvmCross.Binding.BindingContext;
namespace VelnoVel.Mobile.Core.Views.Fragments
{
  public interface IMxpFragment : IMxpView, IMvxBindingContextOwner, IDisposable
  {
    string ViewModelTag { get; }
    bool OnBackPressed();
    void ChangePresentation(IMxpPresentationHint hint);
  }
}
