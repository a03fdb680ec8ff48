using System;
using Android.Runtime;
using VelnoVel.Mobile.Core.Views.Fragments;

namespace VelnoVel.Mobile.Core.Views
{
    /// <summary>
    /// A page of a wizard: when it resumes it tells the wizard hosting it, which then makes its view model the
    /// current step.
    /// </summary>
    public abstract class MxpWizardStepFragment : MxpFragment
    {
        protected MxpWizardStepFragment()
        {
        }

        protected MxpWizardStepFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override void OnResume()
        {
            base.OnResume();
            (ParentFragment as IMxpWizardFragment)?.OnWizardStepResumed(this);
        }
    }
}
