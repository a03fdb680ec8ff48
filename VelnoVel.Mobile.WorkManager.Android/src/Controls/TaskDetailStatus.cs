/*
 * Compound layout that inflates a task status layout and turns clicks into changes to the bound
 * view model's task completion flag. The complete frame and complete button set the flag to true,
 * and the undo layout sets it to false. Handlers are attached when the view enters a window and
 * removed on detach or dispose. Writes go through only when ViewModel is set and its state rules
 * enable completion.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Controls
{
    [Register("velnovel.mobile.workmanager.controls.TaskDetailStatus")]
    public class TaskDetailStatus
        : LinearLayout
    {
        #region Fields

        /// <summary>
        /// Button control
        /// </summary>
        private readonly ImageButton _buttonComplete;
        /// <summary>
        /// Details View Model
        /// </summary>
        private TasksDetailViewModel _detailsViewModel;
        /// <summary>
        /// Frame Layout
        /// </summary>
        private readonly FrameLayout _layoutComplete;
        /// <summary>
        /// Linear Layout
        /// </summary>
        private readonly LinearLayout _layoutUndo;
        /// <summary>
        /// Determines whether currently subscribed
        /// </summary>
        private bool _subscribed;

        #endregion

        #region Constructors

        /// <summary>
        /// Runtime wrapper for an existing Java instance; it does not inflate the layout, so the
        /// child view fields stay null.
        /// </summary>
        protected TaskDetailStatus(
            IntPtr javaReference,
            JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public TaskDetailStatus(
            Context context)
            : this(context, null)
        {
        }

        public TaskDetailStatus(
            Context context,
            IAttributeSet attrs)
            : base(context, attrs)
        {
            // Inflating with this as root adds the layout's children to this view, and the
            // FindViewById lookups below depend on that.
            var inflater = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.tasksmobilestatus, this);

            _layoutComplete = FindViewById<FrameLayout>(Resource.Id.layoutComplete);
            _layoutUndo = FindViewById<LinearLayout>(Resource.Id.layoutUndo);
            _buttonComplete = FindViewById<ImageButton>(Resource.Id.buttonTasksMobileStatus_Complete);
        }

        #endregion

        #region Properties

        public TasksDetailViewModel ViewModel
        {
            get
            {
                return _detailsViewModel;
            }
            set
            {
                _detailsViewModel = value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Unsubscribe is guarded by _subscribed, so running it here after a detach does nothing.
        /// </summary>
        protected override void Dispose(
            bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                Unsubscribe();
            }
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            Subscribe();
        }

        protected override void OnDetachedFromWindow()
        {
            Unsubscribe();

            base.OnDetachedFromWindow();
        }

        /// <summary>
        /// The _subscribed flag keeps repeated attach calls from adding the handlers twice, which
        /// would make each click fire twice.
        /// </summary>
        private void Subscribe()
        {
            if (!_subscribed)
            {
                // Both the complete frame and the complete button route to the same handler.
                _layoutComplete.Click += Complete_Click;
                _layoutUndo.Click += Undo_Click;
                _buttonComplete.Click += Complete_Click;

                _subscribed = true;
            }
        }

        private void Unsubscribe()
        {
            if (_subscribed)
            {
                _layoutComplete.Click -= Complete_Click;
                _layoutUndo.Click -= Undo_Click;
                _buttonComplete.Click -= Complete_Click;

                _subscribed = false;
            }
        }

        /// <summary>
        /// Does nothing without a view model or when its state rules disable completion; otherwise
        /// the flag is written straight to the bound task.
        /// </summary>
        private void SetTaskCompleteStatus(
            bool isComplete)
        {
            if (ViewModel == null)
            {
                return;
            }

            if (!ViewModel.StateRules.EnableIsComplete)
            {
                return;
            }

            ViewModel.WorkTask.IsComplete = isComplete;
        }

        private void Undo_Click(
            object sender,
            EventArgs e)
        {
            SetTaskCompleteStatus(false);
        }

        private void Complete_Click(
            object sender,
            EventArgs e)
        {
            SetTaskCompleteStatus(true);
        }
        #endregion
    }
}
