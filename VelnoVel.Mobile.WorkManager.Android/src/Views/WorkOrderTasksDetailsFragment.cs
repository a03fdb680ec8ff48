/*
 * Shows one work task's details in a scroll view and lets the user step between tasks with
 * Previous/Next buttons or a horizontal swipe, animating the container on each step. The view
 * model's ContextMenu value drives edit mode. OnCreateOptionsMenu adds Save only while that value
 * is ShowTaskDetailsEditActions, and OnResume and TaskDetailsContextMenuHint both route through
 * OnTaskDetailsContextMenuChange to enter or leave edit mode. Back in edit mode discards the
 * edits. A radio group switches a two-child ViewSwitcher between detail pages, a lookup opens a
 * date-time picker for the completion time, and the scan-to-activate button and text both start
 * the task.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;
using AndroidEventArgs = Android.Views.View.TouchEventArgs;
using Android.Text;
using Android.Runtime;

namespace VelnoVel.Mobile.WorkManager.Views
{
    [Register("velnovel.mobile.workmanager.views.WorkOrderTasksDetailsFragment")]
    public class WorkOrderTasksDetailsFragment : MxpFragment
    {
        /// <summary>
        /// Container that receives the step animations; the ScrollView below supplies the touches
        /// used for swipe detection.
        /// </summary>
        private LinearLayout _containerLayout;
        private Animation _nextAnim;
        private Animation _previousAnim;

        private MxpLookupLayout _lookupCompletedOn;

        private RadioGroup _toggleViewGroup;
        private ViewSwitcher _toggleViewSwitcher;
        /// <summary>
        /// X positions of the last Down and Up touch events; their difference decides whether a
        /// swipe steps the task.
        /// </summary>
        private float _touchCoordinateX1;
        private float _touchCoordinateX2;
        private ScrollView _scrollView;

        /// <summary>
        /// Horizontal travel, in the pixel units MotionEvent.GetX returns, that a touch must exceed
        /// to count as a swipe.
        /// </summary>
        private readonly int MinimumSwipeDistance = 100;
        private ImageButton _buttonTaskScantoActivate;
        private TextView _textviewTaskScantoactivate;

        public WorkOrderTasksDetailsFragment()
        {
        }

        public WorkOrderTasksDetailsFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected TasksDetailViewModel TasksDetailViewModel => ViewModel as TasksDetailViewModel;

        public override void OnDestroyView()
        {
            // Detaches the scan-to-activate handlers added in OnCreateView so clicks on the
            // released views no longer reach this fragment.
            _buttonTaskScantoActivate.Click -= OnScantoActivateClick;
            _textviewTaskScantoactivate.Click -= OnScantoActivateClick;
            base.OnDestroyView();
        }

        public override bool OnBackPressed()
        {
            // In edit mode Back discards the pending edits and is consumed; returning false
            // otherwise reports Back as not handled here.
            if (TasksDetailViewModel.ContextMenu == TaskDetailsContextMenu.ShowTaskDetailsEditActions)
            {
                TasksDetailViewModel.DiscardTaskDetailsCommand.Execute(false);
                return true;
            }
            return false;
        }


        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            // Save is added only while editing, so the menu has to be created again for it to
            // appear or disappear when ContextMenu changes.
            if (TasksDetailViewModel.ContextMenu == TaskDetailsContextMenu.ShowTaskDetailsEditActions)
            {
                inflater.Inflate(Resource.Menu.save, menu);
                menu.TranslateItem(Resource.Id.action_save, AppResources.ButtonSave);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = BindingInflate(Resource.Layout.task_details_scrollview, inflater, container, false);

            _lookupCompletedOn = view.FindViewById<MxpLookupLayout>(Resource.Id.lookup_CompletedOn);
            _lookupCompletedOn.Click += OnCompletedOnClick;

            _toggleViewGroup = view.FindViewById<RadioGroup>(Resource.Id.radiogroup_toggle_view);
            _toggleViewSwitcher = view.FindViewById<ViewSwitcher>(Resource.Id.viewswitcher_toggle_view);

            // Checks the first page only on a fresh view, and before CheckedChange is subscribed,
            // so this initial check doesn't run ToggleDetailView.
            if (savedInstanceState == null)
            {
                _toggleViewGroup.Check(Resource.Id.button_toggle_first);
            }

            _toggleViewGroup.CheckedChange += ToggleViewGroup_CheckedChange;

            // Both step animations are loaded once per view and reused by every step.
            _previousAnim = AnimationUtils.LoadAnimation(Activity.ApplicationContext, Resource.Animation.step_left_anim);
            _nextAnim = AnimationUtils.LoadAnimation(Activity.ApplicationContext, Resource.Animation.step_right_anim);

            _containerLayout = view.FindViewById<LinearLayout>(Resource.Id.container_layout);
            _scrollView = view.FindViewById<ScrollView>(Resource.Id.scrollview);
            // Swipes are read from the ScrollView, which receives the touches over the detail
            // content.
            _scrollView.Touch += ContainerLayout_Touch;

            var previousButton = view.FindViewById<Button>(Resource.Id.buttonPrevious);
            previousButton.Click += PreviousButton_Click;

            var nextButton = view.FindViewById<Button>(Resource.Id.buttonNext);
            nextButton.Click += NextButton_Click;

            _buttonTaskScantoActivate = view.FindViewById<ImageButton>(Resource.Id.taskScantoActivate_button);
            _textviewTaskScantoactivate = view.FindViewById<TextView>(Resource.Id.textviewTaskScantoActivate);


            _buttonTaskScantoActivate.Click += OnScantoActivateClick;
            _textviewTaskScantoactivate.Click += OnScantoActivateClick;


            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Both fields get numeric input that allows a sign and a decimal point.
            view.FindViewById<MxpTextEditLayout>(Resource.Id.edittext_Hours).LocalizeDigits(InputTypes.ClassNumber | InputTypes.NumberFlagSigned | InputTypes.NumberFlagDecimal);
            view.FindViewById<MxpTextEditLayout>(Resource.Id.edittext_CompletedBy).LocalizeDigits(InputTypes.ClassNumber | InputTypes.NumberFlagSigned | InputTypes.NumberFlagDecimal);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.action_save)
            {
                TasksDetailViewModel.SaveTaskDetailsCommand.Execute();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnResume()
        {
            base.OnResume();

            // The title is resolved again on every resume, and the current context menu state is
            // reapplied so the edit mode shown matches the view model.
            SupportActionBar.Title = TasksDetailViewModel.ResolveWorkTaskTitle();

            if (TasksDetailViewModel != null)
            {
                OnTaskDetailsContextMenuChange(TasksDetailViewModel.ContextMenu);
            }
        }
       
        protected override void OnChangePresentation(IMxpPresentationHint hint)
        {
            // Handles edit-mode hints here but still passes every hint, this one included, to the
            // base class.
            if (hint is TaskDetailsContextMenuHint taskDetailsContextMenuHint)
            {
                OnTaskDetailsContextMenuChange(taskDetailsContextMenuHint.ContextMenu);
            }

            base.OnChangePresentation(hint);

        }

        /// <summary>
        /// Only the two handled values change the mode; any other ContextMenu value leaves the
        /// fragment as it is. Entering edit mode sets the title after EnterEditMode, while leaving
        /// passes the title to ExitEditMode.
        /// </summary>
        private void OnTaskDetailsContextMenuChange(TaskDetailsContextMenu contextMenu)
        {
            if (contextMenu == TaskDetailsContextMenu.ShowTaskDetailsEditActions)
            {
                this.EnterEditMode(null);
                SupportActionBar.Title = TasksDetailViewModel.ResolveWorkTaskTitle();
            }
            else if (contextMenu == TaskDetailsContextMenu.HideContextMenu)
            {
                this.ExitEditMode(TasksDetailViewModel.ResolveWorkTaskTitle());
            }
        }

        private void SetInspectionPass(bool inspectionPassed)
        {
            // Does nothing when there is no view model or no model yet.
            if (TasksDetailViewModel?.Model != null)
            {
                TasksDetailViewModel.Model.InspectionPassed = inspectionPassed;
            }
        }

        /// <summary>
        /// The argument isn't read; the group's checked button picks the page, with the first
        /// button showing child 0 and the second child 1. The DisplayedChild checks keep a repeated
        /// check from moving the two-child switcher past its target.
        /// </summary>
        private void ToggleDetailView(int viewId)
        {
            if (_toggleViewSwitcher.DisplayedChild != 0 && _toggleViewGroup.CheckedRadioButtonId == Resource.Id.button_toggle_first)
            {
                _toggleViewSwitcher.ShowPrevious();
            }

            if (_toggleViewSwitcher.DisplayedChild != 1 && _toggleViewGroup.CheckedRadioButtonId == Resource.Id.button_toggle_second)
            {
                _toggleViewSwitcher.ShowNext();
            }
        }

        private void ToggleViewGroup_CheckedChange(object sender, RadioGroup.CheckedChangeEventArgs e)
        {
            ToggleDetailView(e.CheckedId);
        }

        /// <summary>
        /// Down stores X1 and Up stores X2; any other action, such as Move, just leaves the event
        /// unhandled. Example: Down at 300 and Up at 150 give a travel of 150, which is over 100,
        /// and because X2 is left of X1 the swipe goes to the next step. Up at 350 gives 50, so
        /// nothing happens.
        /// </summary>
        private void ContainerLayout_Touch(object sender, AndroidEventArgs e)
        {
            bool isPerformed = false;

            switch (e.Event.Action)
            {
                case MotionEventActions.Down:
                    _touchCoordinateX1 = e.Event.GetX();
                    break;
                case MotionEventActions.Up:
                    _touchCoordinateX2 = e.Event.GetX();
                    double touchDelta = Math.Abs(_touchCoordinateX2 - _touchCoordinateX1);
                    if (touchDelta > MinimumSwipeDistance)
                    {
                        if (_touchCoordinateX2 > _touchCoordinateX1)
                        {
                            AnimateStepPrevious();
                        }
                        else
                        {
                            AnimateStepNext();
                        }
                        isPerformed = true;
                    }
                    break;
            }

            // Only a completed swipe marks the touch handled; otherwise the ScrollView still
            // processes it for scrolling.
            e.Handled = isPerformed;
        }

        private void NextButton_Click(object sender, EventArgs e)
        {
            AnimateStepNext();
        }

        /// <summary>
        /// async void because it is an event handler. The picker opens at the current CompletedOn,
        /// and cancelling leaves that value unchanged.
        /// </summary>
        private async void OnCompletedOnClick(object sender, EventArgs args)
        {
            var result = await this.Activity.ShowDateTimePickerDialogAsync(TasksDetailViewModel.WorkTask.CompletedOn, true);
            if (!result.IsCancelled)
            {
                TasksDetailViewModel.WorkTask.CompletedOn = result.DateTimePicked;
            }
        }

        private void OnScantoActivateClick(object sender, EventArgs args)
        {
            if (TasksDetailViewModel != null)
            {
                // Clicks are ignored while no view model is bound.
                TasksDetailViewModel.StartWorkTaskCommand.Execute(true);
            }
        }


        private void PreviousButton_Click(object sender, EventArgs e)
        {
            AnimateStepPrevious();
        }

        /// <summary>
        /// Steps only when the view model allows it, and runs the command before starting the slide
        /// animation on the container; when the step is disabled, neither happens.
        /// </summary>
        private void AnimateStepPrevious()
        {
            if (TasksDetailViewModel.EnableStepPrevious)
            {
                TasksDetailViewModel.StepPreviousCommand.Execute();
                _containerLayout.StartAnimation(_previousAnim);
            }
        }

        private void AnimateStepNext()
        {
            if (TasksDetailViewModel.EnableStepNext)
            {
                TasksDetailViewModel.StepNextCommand.Execute();
                _containerLayout.StartAnimation(_nextAnim);
            }
        }
    }
}
