using MvvmCross.Plugin.Messenger;

namespace VelnoVel.Mobile.Core.Events
{
    /// <summary>
    /// A move between wizard steps: the step entered and its index, and the index left.
    /// </summary>
    public class WizardStepNavigation
    {
        public WizardStepNavigation(string stepName, int newStepIndex, int previousStepIndex)
        {
            StepName = stepName;
            NewStepIndex = newStepIndex;
            PreviousStepIndex = previousStepIndex;
        }

        public string StepName { get; }

        public int NewStepIndex { get; }

        public int PreviousStepIndex { get; }
    }

    public class WizardStepNavigationEvent : MvxMessage
    {
        public WizardStepNavigationEvent(object sender, WizardStepNavigation navigation) : base(sender)
        {
            Navigation = navigation;
        }

        public WizardStepNavigation Navigation { get; }
    }

    /// <summary>
    /// The current step's validation found this many properties with errors.
    /// </summary>
    public class WizardStepErrorsEvent : MvxMessage
    {
        public WizardStepErrorsEvent(object sender, int errorCount) : base(sender)
        {
            ErrorCount = errorCount;
        }

        public int ErrorCount { get; }
    }

    public class WizardStepsChangeEvent : MvxMessage
    {
        public WizardStepsChangeEvent(object sender, int stepsCount) : base(sender)
        {
            StepsCount = stepsCount;
        }

        public int StepsCount { get; }
    }

    /// <summary>
    /// A wizard step started (IsStepStartCompleted false) or finished starting (true).
    /// </summary>
    public class WizardStepStartCompleteEvent : MvxMessage
    {
        public WizardStepStartCompleteEvent(object sender, bool isStepStartCompleted) : base(sender)
        {
            IsStepStartCompleted = isStepStartCompleted;
        }

        public bool IsStepStartCompleted { get; }
    }
}
