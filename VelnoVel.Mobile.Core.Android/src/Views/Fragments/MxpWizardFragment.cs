/*
 * Hosts wizard steps as child fragments in a ViewPager, with Previous, Next and Complete buttons
 * driven by the wizard view model. Navigation, step-change, error and start-complete events come
 * through the messenger. They are subscribed in OnResume and disposed in OnPause, so they are
 * handled only while the fragment is resumed. Each navigation sets CurrentWizardStep, which
 * updates the view model's current index and then the buttons and stepper text. The views are
 * found in OnCreateView, and the pager is built over them in OnActivityCreated.
 */
using System;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Events;
using VelnoVel.Mobile.Core.ViewModels;

namespace VelnoVel.Mobile.Core.Views.Fragments
{
    public abstract class MxpWizardFragment : MxpContainerFragment, IMxpWizardFragment
    {
        private Button _buttonComplete;
        private Button _buttonNext;
        private Button _buttonPrevious;
        private IMxpFragmentInfo _currentWizardStep;
        private ProgressBar _progressBar;
        private TextView _wizardStepper;
        private MvxSubscriptionToken _stepErrorToken;
        private MvxSubscriptionToken _stepNavigationToken;
        private MvxSubscriptionToken _stepsChangeToken;
        private MvxSubscriptionToken _stepStartCompletedToken;
        private ViewPager _viewPager;
        private IMxpPageIndicator _viewPagerIndicator;

        /// <summary>
        /// Subclasses must supply these layout ids; OnCreateView looks them up and UpdateWizard
        /// assumes all three buttons and the pager exist.
        /// </summary>
        protected abstract int ButtonCompleteResourceId { get; }

        protected abstract int ButtonNextResourceId { get; }
        protected abstract int ButtonPreviousResourceId { get; }
        protected abstract int ViewPagerResourceId { get; }
        protected abstract int WizardResourceId { get; }

        protected MxpWizardFragment()
        {
        }

        protected MxpWizardFragment(IntPtr javaReference, JniHandleOwnership transfer)
              : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Setting a step looks up its position in the pager, writes that index to the view model
        /// and refreshes the buttons, so the three stay in step.
        /// </summary>
        public IMxpFragmentInfo CurrentWizardStep
        {
            get => _currentWizardStep;

            set
            {
                _currentWizardStep = value;
                
                var step = FragmentPager.IndexOf(_currentWizardStep);
                WizardViewModel.CurrentStepIndex = step;

                UpdateWizard(step);
            }
        }

        /// <summary>
        /// ViewPager also resumes neighbouring step fragments, so only the fragment whose type
        /// matches the current step becomes the view model's CurrentStep.
        /// </summary>
        public virtual void OnWizardStepResumed(MxpWizardStepFragment fragment)
        {
            if (FragmentPager.FindFragmentInfoByType(fragment.GetType()).FragmentType == CurrentWizardStep.FragmentType)
            {
                WizardViewModel.CurrentStep = (IMxpWizardStepViewModel)fragment.ViewModel;
            }
        }

        public IMxpWizardViewModel WizardViewModel => ViewModel as IMxpWizardViewModel;

        /// <summary>
        /// These optional ids default to null, which leaves the page indicator, stepper text or
        /// progress bar out.
        /// </summary>
        protected virtual int? ProgressIndicatorResourceId { get; }

        protected virtual int? ViewPagerIndicatorResourceId { get; }

        protected virtual int? WizardStepperResourceId { get; }
        private IMxpFragmentPager FragmentPager { get; set; }

        /// <summary>
        /// The pager is built here because it needs _viewPager and _viewPagerIndicator, which
        /// OnCreateView has already found.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
           
            FragmentPager = CreateFragmentPager(_viewPager, _viewPagerIndicator);
            FragmentPager.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = BindingInflate(WizardResourceId, inflater, container, false);

            // Reading the title here requires the view model to already be an IMxpWizardViewModel
            // when the view is created.
            SupportActionBar.Title = WizardViewModel.WizardTitle;

            _buttonNext = view.FindViewById<Button>(ButtonNextResourceId);
            _buttonPrevious = view.FindViewById<Button>(ButtonPreviousResourceId);
            _buttonComplete = view.FindViewById<Button>(ButtonCompleteResourceId);
            _viewPager = view.FindViewById<ViewPager>(ViewPagerResourceId);

            if (ViewPagerIndicatorResourceId.HasValue)
                _viewPagerIndicator = (IMxpPageIndicator)view.FindViewById(ViewPagerIndicatorResourceId.Value);

            if (WizardStepperResourceId.HasValue)
                _wizardStepper = view.FindViewById<TextView>(WizardStepperResourceId.Value);

            if (ProgressIndicatorResourceId.HasValue)
            {
                _progressBar = view.FindViewById<ProgressBar>(ProgressIndicatorResourceId.Value);
                // The bar gets an indeterminate smooth drawable with accelerate-decelerate motion;
                // OnWizardStepStartComplete controls its visibility.
                _progressBar.IndeterminateDrawable = new MxpSmoothProgressDrawable.Builder(Activity)
                    .Interpolator(new AccelerateDecelerateInterpolator())
                    .Build();
            }
                       
            return view;
        }

        public override void OnDestroyView()
        {
            // Clearing the adapter before the view goes away detaches the pager from the
            // child-fragment adapter.
            _viewPager.Adapter = null;
            base.OnDestroyView();
        }

        public override void OnFragmentShowing(IMxpFragmentInfo fragmentInfo)
        {
            CurrentWizardStep = fragmentInfo;
        }

        public override void OnPause()
        {
            base.OnPause();
            // These tokens exist only after OnResume; disposing them ends the subscriptions made
            // there.
            _stepNavigationToken.Dispose();
            _stepsChangeToken.Dispose();
            _stepErrorToken.Dispose();
            _stepStartCompletedToken.Dispose();
            FragmentPager.OnPause();
        }

        public override void OnResume()
        {
            base.OnResume();
            // Navigation and step-change events are delivered on the publishing thread; errors and
            // start-complete use the main thread.
            _stepNavigationToken = Mxp.Messenger.Subscribe<WizardStepNavigationEvent>(OnWizardNavigate);
            _stepsChangeToken = Mxp.Messenger.Subscribe<WizardStepsChangeEvent>(OnWizardStepsChange);
            _stepErrorToken = Mxp.Messenger.SubscribeOnMainThread<WizardStepErrorsEvent>(OnWizardStepErrors);
            _stepStartCompletedToken = Mxp.Messenger.SubscribeOnMainThread<WizardStepStartCompleteEvent>(OnWizardStepStartComplete);
            FragmentPager.OnResume();
            // Replays a navigation to the pager's current item with old and new index equal, for
            // example 2 to 2. This resyncs CurrentWizardStep, the view model index and the buttons
            // after a resume.
            OnWizardNavigate(new WizardStepNavigationEvent(this,
                new WizardStepNavigation(WizardViewModel.WizardStepsKeys[FragmentPager.CurrentItem],
                    FragmentPager.CurrentItem, FragmentPager.CurrentItem)));
        }

        protected virtual IMxpFragmentPager CreateFragmentPager(ViewPager viewPager, IMxpPageIndicator pageIndicator)
        {
            return new MxpFragmentPager(viewPager, new MxpFragmentPagerAdapter(this, ChildFragmentManager), pageIndicator, this);
        }

        /// <summary>
        /// Sets the current step before selecting the pager page, so the view model index is
        /// already updated when the page changes.
        /// </summary>
        protected virtual void OnWizardNavigate(WizardStepNavigationEvent stepNavigation)
        {
            CurrentWizardStep = FragmentPager[stepNavigation.Navigation.NewStepIndex];
            FragmentPager.SelectFragment(stepNavigation.Navigation.NewStepIndex);
        }

        protected virtual void OnWizardStepErrors(WizardStepErrorsEvent errorEvent)
        {
            WizardViewModel.WizardStepErrorsOccured(errorEvent.ErrorCount);
        }

        /// <summary>
        /// The step count may have changed, so the buttons are recomputed for the same index.
        /// </summary>
        protected virtual void OnWizardStepsChange(WizardStepsChangeEvent @event)
        {
            UpdateWizard(WizardViewModel.CurrentStepIndex);
        }

        /// <summary>
        /// The bar is visible while the step is still starting and becomes invisible once the event
        /// reports the start completed.
        /// </summary>
        private void OnWizardStepStartComplete(WizardStepStartCompleteEvent @event)
        {
            if (_progressBar != null)
            {
                _progressBar.Visibility = @event.IsStepStartCompleted ? ViewStates.Invisible : ViewStates.Visible;
            }
        }

        /// <summary>
        /// With 3 steps: step 0 shows Next, step 1 shows Next and Previous, step 2 shows Previous
        /// and Complete. With 1 step, step 0 fails the first test (count is not above 1) and takes
        /// the last-step branch, where step == 0 hides Previous.
        /// </summary>
        private void UpdateWizard(int step)
        {
            if(_wizardStepper != null)
            {
                _wizardStepper.Text = WizardViewModel.WizardStepperText;
            }

            // The first step shows only Next and the last step shows Back and Finish. If there is
            // only one step, it shows only Finish.
            if (step == 0 && WizardViewModel.WizardStepsCount > 1)
            {
                _buttonNext.Visibility = ViewStates.Visible;
                _buttonPrevious.Visibility = ViewStates.Gone;
                _buttonComplete.Visibility = ViewStates.Gone;
            }
            else if (step == WizardViewModel.WizardStepsCount - 1)
            {
                _buttonNext.Visibility = ViewStates.Gone;
                _buttonPrevious.Visibility = step == 0 ? ViewStates.Gone : ViewStates.Visible;
                _buttonComplete.Visibility = ViewStates.Visible;
            }
            else
            {
                _buttonNext.Visibility = ViewStates.Visible;
                _buttonPrevious.Visibility = ViewStates.Visible;
                _buttonComplete.Visibility = ViewStates.Gone;
            }
        }
    }
}
