/*
 * Base view model for a multi-step wizard whose steps come from a registry. It tracks the current
 * step and its index. Its next, previous and complete commands check the current step's
 * CanStepNext or CanStepPrevious and the index bounds when they run. It publishes messenger events
 * for step navigation, validation error counts and step-count changes. Subclasses supply the
 * title, the completion work and the reaction to index changes. This class moves only the index
 * and never assigns CurrentStep. The index is saved to and restored from the state bundle.
 */
using VelnoVel.Mobile.Core.Events;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.Resources;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;

namespace VelnoVel.Mobile.Core.ViewModels
{
    public abstract class MxpWizardViewModel : MxpViewModel, IMxpWizardViewModel
    {
        /// <summary>
        /// Bundle key under which the current index survives save and restore.
        /// </summary>
        private const string StateCurrentStepIndex = "__mxpCurrentStepIndex";

        protected IMxpWizardStepViewModel _currentStep;
        protected int _currentStepIndex;

        public abstract string WizardTitle { get; }

        public abstract void WizardStepErrorsOccured(int errorCount);
        protected abstract Task OnCompleteWizardAsync();
        protected abstract void OnCurrentStepIndexChanged();

        protected MxpWizardViewModel(IMxpWizardStepRegistry wizardSteps)
        {
            WizardSteps = wizardSteps;

            StepNextCommand = new MvxCommand(StepNext);
            StepPreviousCommand = new MvxCommand(StepPrevious);
            CompleteWizardCommand = new MvxAsyncCommand(CompleteWizardAsync);
        }

        public override void LoadState(IMxpBundle state)
        {
            base.LoadState(state);

            // 0 is the fallback, so a bundle without the key restores to the first step.
            CurrentStepIndex = state.Read(StateCurrentStepIndex, 0);
        }

        public override void SaveState(IMxpBundle state)
        {
            state.Write(StateCurrentStepIndex, CurrentStepIndex);
            base.SaveState(state);
        }

        public IMvxAsyncCommand CompleteWizardCommand { get; set; }

        public IMxpWizardStepViewModel CurrentStep
        {
            get
            {
                return _currentStep;
            }
            set
            {
                // The commands were built without a can-execute check, so raising
                // CanExecuteChanged only notifies listeners. The real gating happens inside
                // StepNext, StepPrevious and CompleteWizardAsync.
                if (SetProperty(ref _currentStep, value))
                {
                    StepNextCommand.RaiseCanExecuteChanged();
                    StepPreviousCommand.RaiseCanExecuteChanged();
                    CompleteWizardCommand.RaiseCanExecuteChanged();
                    OnPropertyChanged("WizardStepperText");
                }
            }
        }

        public int CurrentStepIndex
        {
            get
            {
                return _currentStepIndex;
            }
            set
            {
                // The subclass hook runs before the notifications, so anything it changes is
                // already in place when listeners react.
                if (SetProperty(ref _currentStepIndex, value))
                {
                    OnCurrentStepIndexChanged();
                    StepNextCommand.RaiseCanExecuteChanged();
                    StepPreviousCommand.RaiseCanExecuteChanged();
                    CompleteWizardCommand.RaiseCanExecuteChanged();
                    OnPropertyChanged("WizardStepperText");
                }
            }
        }

        public IMvxCommand StepNextCommand { get; set; }

        public IMvxCommand StepPreviousCommand { get; set; }

        public virtual string WizardStepperText
        {
            get
            {
                // Example: with index 1 and 4 steps, the format receives 2 and 4, giving a
                // one-based step number.
                return string.Format(
                    CultureInfo.CurrentCulture,
                    CoreResources.WizardStepperText,
                    CurrentStepIndex + 1,
                    WizardStepsCount);
            }
        }

        public IMxpWizardStepRegistry WizardSteps { get; }

        public int WizardStepsCount => WizardSteps.WizardSteps.Count;

        public List<string> WizardStepsKeys
        {
            get
            {
                // Builds a new list on each read; StepNext and StepPrevious index it with
                // CurrentStepIndex to name the step just reached.
                return WizardSteps.WizardSteps.Select(s => s.NavigationKey).ToList();
            }
        }

        protected virtual void PublishWizardStepErrorsEvent()
        {
            // Nothing is published when there is no current step or it has no validator.
            if (CurrentStep?.Validator != null)
            {
                Mxp.Messenger.Publish(
                    new WizardStepErrorsEvent(this, CurrentStep.Validator.Errors.Count));
            }
        }

        protected virtual void PublishWizardStepNavigationEvent(string stepName, bool stepForward)
        {
            Mxp.Logger.Info($"Wizard step change. [StepName={stepName}, StepIndex={CurrentStepIndex}, " +
                            $"StepForward={stepForward}]");

            // The earlier index is derived from the direction. Stepping forward from 2 to 3 sends
            // 3 and then 2; stepping back from 3 to 2 sends 2 and then 3. This holds only because
            // the index has already moved by exactly one.
            Mxp.Messenger.Publish(
                new WizardStepNavigationEvent(
                    this,
                    new WizardStepNavigation(
                        stepName,
                        CurrentStepIndex,
                        stepForward
                            ? CurrentStepIndex - 1
                            : CurrentStepIndex + 1)));
        }

        protected virtual void PublishWizardStepsChangeEvent()
        {
            OnPropertyChanged(nameof(WizardStepsCount));
            Mxp.Messenger.Publish(new WizardStepsChangeEvent(this, WizardStepsCount));
        }

        private bool CanWizardComplete()
        {
            // Completion is allowed only on the last index, WizardStepsCount - 1 (index 2 with 3
            // steps), and only if that step allows moving on.
            return CurrentStep != null &&
                   CurrentStep.CanStepNext() &&
                   CurrentStepIndex == WizardStepsCount - 1;
        }

        private bool CanWizardStepNext()
        {
            return CurrentStep != null &&
                   CurrentStep.CanStepNext() &&
                   CurrentStepIndex < WizardStepsCount - 1;
        }

        private bool CanWizardStepPrevious()
        {
            return CurrentStep != null &&
                   CurrentStep.CanStepPrevious() &&
                   CurrentStepIndex > 0;
        }

        private async Task CompleteWizardAsync()
        {
            if (CanWizardComplete())
            {
                await OnCompleteWizardAsync();
            }
            // The error count is published whether or not completion ran.
            PublishWizardStepErrorsEvent();
        }

        private void StepNext()
        {
            if (CanWizardStepNext())
            {
                // The index setter runs the subclass hook and notifications before the navigation
                // event is published.
                CurrentStepIndex++;

                PublishWizardStepNavigationEvent(WizardStepsKeys[CurrentStepIndex], true);
            }

            PublishWizardStepErrorsEvent();
        }

        private void StepPrevious()
        {
            // Unlike StepNext, stepping back publishes no error event.
            if (CanWizardStepPrevious())
            {
                CurrentStepIndex--;

                PublishWizardStepNavigationEvent(WizardStepsKeys[CurrentStepIndex], false);
            }
        }
    }
}
