/*
 * Declares a fragment that runs a wizard, exposing the descriptor of the current step and a
 * callback that receives a resumed MxpWizardStepFragment.
 */
using MvvmCross.Binding.BindingContext;
using System;
using System.Runtime.Versioning;

using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.Core.Views.Fragments
{
  public interface IMxpWizardFragment : IMxpFragment, IMxpView, IMvxBindingContextOwner, IDisposable
  {
    IMxpFragmentInfo CurrentWizardStep { get; }
    void OnWizardStepResumed(MxpWizardStepFragment fragment);
  }
}
