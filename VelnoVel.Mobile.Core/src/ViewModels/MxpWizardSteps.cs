using System.Collections.Generic;
using VelnoVel.Mobile.Core.Models;

namespace VelnoVel.Mobile.Core.ViewModels
{
    /// <summary>
    /// A wizard: its steps, the current one and the commands that move between them.
    /// </summary>
    public interface IMxpWizardViewModel : IMxpViewModel
    {
        IMxpWizardStepViewModel CurrentStep { get; set; }

        int CurrentStepIndex { get; set; }

        string WizardTitle { get; }

        string WizardStepperText { get; }

        int WizardStepsCount { get; }

        List<string> WizardStepsKeys { get; }

        void WizardStepErrorsOccured(int errorCount);
    }

    /// <summary>
    /// One step of a wizard; the wizard moves on only when the step allows it.
    /// </summary>
    public interface IMxpWizardStepViewModel
    {
        BindableValidator Validator { get; }

        bool CanStepNext();

        bool CanStepPrevious();
    }

    public interface IMxpWizardStepRegistry
    {
        List<MxpWizardStepInfo> WizardSteps { get; }
    }

    /// <summary>
    /// The steps of a wizard, in order; a subclass fills WizardSteps.
    /// </summary>
    public abstract class MxpWizardStepRegistry : IMxpWizardStepRegistry
    {
        protected MxpWizardStepRegistry()
        {
            WizardSteps = new List<MxpWizardStepInfo>();
        }

        public List<MxpWizardStepInfo> WizardSteps { get; set; }
    }

    /// <summary>
    /// A step: the navigation key of its view and its title.
    /// </summary>
    public class MxpWizardStepInfo
    {
        public MxpWizardStepInfo()
        {
        }

        public MxpWizardStepInfo(string navigationKey, string title)
        {
            NavigationKey = navigationKey;
            Title = title;
        }

        public string NavigationKey { get; set; }

        public string Title { get; set; }
    }

    /// <summary>
    /// View model of a wizard step; by default it lets the wizard move either way.
    /// </summary>
    public abstract class MxpWizardStepViewModel : MxpViewModel, IMxpWizardStepViewModel
    {
        public virtual string Title => null;

        public virtual bool CanStepNext() => true;

        public virtual bool CanStepPrevious() => true;
    }
}
