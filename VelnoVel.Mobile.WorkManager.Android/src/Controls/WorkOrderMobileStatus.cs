using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Theme;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Controls
{
    /// <summary>
    /// The registered Java name lets layout XML refer to this control by that name; renaming it
    /// breaks any layout that uses it.
    /// </summary>
    [Register("velnovel.mobile.workmanager.controls.WorkOrderMobileStatus")]
    public class WorkOrderMobileStatus
        : LinearLayout
    {
        #region Fields

        /// <summary>
        /// Button control
        /// </summary>
        private readonly Android.Widget.Button _centerButton;

        /// <summary>
        /// Details View Model
        /// </summary>
        private DetailsViewModel _detailsViewModel;

        /// <summary>
        /// Gets or sets the GPS capture token.
        /// </summary>
        /// 
        /// <value>
        /// The GPS capture token.
        /// </value>
        private MvxSubscriptionToken _gpsCaptureToken;

        /// <summary>
        /// Left image button
        /// </summary>
        private readonly Android.Widget.ImageButton _leftButton;

        /// <summary>
        /// Left linear layout
        /// </summary>
        private readonly Android.Widget.LinearLayout _leftLinearLayout;

        /// <summary>
        /// Displayed progress.
        /// </summary>
        private int _progress;

        /// <summary>
        /// The progress bar
        /// </summary>
        private readonly Android.Widget.ProgressBar _progressBar;

        /// <summary>
        /// Right image button
        /// </summary>
        private readonly Android.Widget.ImageButton _rightButton;

        /// <summary>
        /// Right linear layout
        /// </summary>
        private readonly Android.Widget.LinearLayout _rightLinearLayout;

        /// <summary>
        /// WorkOrder status
        /// </summary>
        private MobileStatus _status;

        /// <summary>
        /// Determines whether currently subscribed
        /// </summary>
        private bool _subscribed;

        /// <summary>
        /// Backing value for SystemOptions.
        /// </summary>
        /// 
        /// <value>
        /// The system options.
        /// </value>
        private SystemOptions _systemOptions;

        /// <summary>
        /// Backing value for WorkOrder.
        /// </summary>
        /// 
        /// <value>
        /// The work order.
        /// </value>
        private WorkOrder _workOrder;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkOrderMobileStatus"/> class.
        /// </summary>
        /// 
        /// <param name="context">The context.</param>
        public WorkOrderMobileStatus(
            Context context)
            : this(context, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkOrderMobileStatus"/> class.
        /// </summary>
        /// 
        /// <param name="context">The context.</param>
        /// <param name="attrs"> The set of attributes.</param>
        public WorkOrderMobileStatus(
            Context context,
            IAttributeSet attrs)
            : this(context, attrs, Resource.Attribute.WorkOrderMobileStatusStyle)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkOrderMobileStatus"/> class.
        /// </summary>
        /// 
        /// <param name="context">    The context.</param>
        /// <param name="attrs">      The set of attributes.</param>
        /// <param name="defStyleAttr">The style attribute.</param>
        public WorkOrderMobileStatus(
            Context context,
            IAttributeSet attrs,
            int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            // Inflating with this control as the root attaches the layout's children directly, so
            // the FindViewById calls below search inside this control.
            var inflater = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.mobilestatus, this);

            //Find Controls
            _leftButton = FindViewById<ImageButton>(Resource.Id.viewMobileStatus_imageButtonLeft);
            _leftLinearLayout = FindViewById<LinearLayout>(Resource.Id.viewMobileStatus_linearLayoutLeft);
            _rightButton = FindViewById<ImageButton>(Resource.Id.viewMobileStatus_imageButtonRight);
            _rightLinearLayout = FindViewById<LinearLayout>(Resource.Id.viewMobileStatus_linearLayoutRight);
            _centerButton = FindViewById<Button>(Resource.Id.viewMobileStatus_buttonCenter);
            _progressBar = FindViewById<ProgressBar>(Resource.Id.workOrderMobileStatus_progressBar);
            // The progress value is read as a percentage, so the bar's maximum is fixed at 100.
            _progressBar.Max = 100;
            // The filter tints the whole progress drawable white so it stays visible over any of
            // the status background colors.
            _progressBar.ProgressDrawable.SetColorFilter(Color.White, PorterDuff.Mode.SrcIn);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkOrderMobileStatus"/> class.
        /// </summary>
        /// 
        /// <param name="javaReference">The java ref.</param>
        /// <param name="transfer"> The transfer.</param>
        protected WorkOrderMobileStatus(
            IntPtr javaReference,
            JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the details view model.
        /// </summary>
        /// 
        /// <value>
        /// The details view model.
        /// </value>
        public DetailsViewModel DetailsViewModel
        {
            get
            {
                return _detailsViewModel;
            }
            // The view model is created only once, on the first non-null details view model; later
            // assignments just replace the stored reference.
            set
            {
                _detailsViewModel = value;

                if (ViewModel == null &&
                    _detailsViewModel != null)
                {
                    //Create the view model auto fill required fields
                    ViewModel = Mxp.IoC.Resolve<WorkOrderMobileStatusViewModel>();

                    // A work order set before the view model existed was only stored locally, so
                    // it and the system options are copied in now.
                    if (_workOrder != null)
                    {
                        ViewModel.WorkOrder = _workOrder;
                        ViewModel.SystemOptions = _systemOptions;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the progress.
        /// </summary>
        /// 
        /// <value>
        /// The progress.
        /// </value>
        public int Progress
        {
            get
            {
                return _progress;
            }
            set
            {
                // Setting the same value again does nothing, so the view is not redrawn without
                // need.
                if (_progress != value)
                {
                    _progress = value;

                    // The current status is passed with false for GPS capture, so a progress
                    // change shows the normal buttons even while capture is running, until the
                    // next capture event arrives.
                    UpdateViewForStatus(Status, false);
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets the completion status.
        /// </summary>
        /// 
        /// <value>
        /// The status.
        /// </value>
        public MobileStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                // Equals compares by value here, so assigning the same status again leaves the
                // view untouched.
                if (!Equals(_status, value))
                {
                    _status = value;

                    UpdateViewForStatus(_status, false);
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the system options.
        /// </summary>
        /// 
        /// <value>
        /// The system options.
        /// </value>
        public SystemOptions SystemOptions
        {
            get
            {
                return _systemOptions;
            }
            set
            {
                if (_systemOptions != value)
                {
                    _systemOptions = value;

                    if (ViewModel != null)
                    {
                        ViewModel.SystemOptions = _systemOptions;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the work order.
        /// </summary>
        /// 
        /// <value>
        /// The work order.
        /// </value>
        public WorkOrder WorkOrder
        {
            get
            {
                return _workOrder;
            }
            set
            {
                if (_workOrder != value)
                {
                    _workOrder = value;

                    // With no view model yet, the work order is only stored and is handed over
                    // when DetailsViewModel is first set.
                    if (ViewModel != null)
                    {
                        ViewModel.WorkOrder = _workOrder;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        /// 
        /// <value>
        /// The view model.
        /// </value>
        private WorkOrderMobileStatusViewModel ViewModel
        {
            get;
            set;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Releases the unmanaged resources used by the object and optionally releases the
        /// managed resources.
        /// </summary>
        /// 
        /// <param name="disposing">True to release both managed and unmanaged resources;
        ///  false to release only unmanaged resources.</param>
        protected override void Dispose(
            bool disposing)
        {
            // Unsubscribe only removes handlers and disposes a token; the flag makes it a no-op
            // when OnDetachedFromWindow has already run.
            base.Dispose(disposing);

            if (disposing)
            {
                Unsubscribe();
            }
        }

        /// <summary>
        /// This method is invoked by the view system when the associated View is attached
        /// to a window.
        /// </summary>
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // Subscribing on attach and unsubscribing on detach keeps click handlers and the
            // messenger subscription alive only while the control is on screen.
            Subscribe();
        }

        /// <summary>
        /// This method is invoked by the view system when the associated View and all its
        /// ascendants are removed from the current window.
        /// </summary>
        protected override void OnDetachedFromWindow()
        {
            // Unsubscribing before the base call drops the handlers before the view is fully
            // detached.
            Unsubscribe();

            base.OnDetachedFromWindow();
        }

        /// <summary>
        /// Provides color for Status.
        /// </summary>
        /// 
        /// <param name="status">Status value.</param>
        /// 
        /// <returns>Status color</returns>
        private Color FetchColorForStatus(
            MobileStatus status)
        {
            Color color;

            switch (status)
            {
                case MobileStatus.AwaitingCompletion:
                    color = VelnoVel.Mobile.Core.Theme.Colors.Purple400;
                    break;
                case MobileStatus.Started:
                    color = VelnoVel.Mobile.Core.Theme.Colors.Lime400;
                    break;
                case MobileStatus.Paused:
                    color = VelnoVel.Mobile.Core.Theme.Colors.Orange400;
                    break;
                // NotStarted and any other status fall back to the sky-blue color.
                default:
                    color = VelnoVel.Mobile.Core.Theme.Colors.BlueSky400;
                    break;
            }

            return color;
        }

        /// <summary>
        /// Provides left button image resource identifier for Status.
        /// </summary>
        /// 
        /// <param name="status">Status value.</param>
        /// 
        /// <returns>Left button resource id.</returns>
        private int? FetchLeftButtonImageForStatus(
            MobileStatus status)
        {
            switch (status)
            {
                case MobileStatus.NotStarted:
                case MobileStatus.AwaitingCompletion:
                    return Resource.Drawable.ic_start_light_small;
                case MobileStatus.Started:
                    return Resource.Drawable.ic_image_solo_light_small;
                case MobileStatus.Paused:
                    return Resource.Drawable.ic_play_solo_light_small;
                // Null means no left image for this status; the caller then hides the button but
                // keeps its space (Invisible, not Gone).
                default:
                    return null;
            }
        }

        /// <summary>
        /// Provides right button image resource identifier for Status.
        /// </summary>
        /// 
        /// <param name="status">Status value.</param>
        /// 
        /// <returns>Right button resource id.</returns>
        private int? FetchRightButtonImageForStatus(
            MobileStatus status)
        {
            switch (status)
            {
                case MobileStatus.Started:
                case MobileStatus.AwaitingCompletion:
                    return Resource.Drawable.ic_stop_light_small;
                // Only Started and AwaitingCompletion have a stop action; for other statuses the right
                // button is hidden.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Called when location capture event is received.
        /// </summary>
        /// 
        /// <param name="event">Received event.</param>
        private void OnLocationCaptureEvent(
            LocationCaptureEvent @event)
        {
            // Capture events come in on the main thread, because the subscription uses
            // SubscribeOnMainThread, so views can be changed here.
            UpdateViewForStatus(Status, @event.IsCapturing);
        }

        /// <summary>
        /// Subscribes this instance to related events.
        /// </summary>
        private void Subscribe()
        {
            // The flag stops a second attach from adding each handler twice, which would run each
            // command twice per click.
            if (!_subscribed)
            {
                _leftButton.Click += ButtonLeft_Click;
                _rightButton.Click += ButtonRight_Click;
                _centerButton.Click += ButtonCenter_Click;
                // The surrounding layouts share the button handlers so a tap anywhere in each side
                // area counts as a button press.
                _leftLinearLayout.Click += ButtonLeft_Click;
                _rightLinearLayout.Click += ButtonRight_Click;

                // The token must be kept: disposing it is what ends the subscription in
                // Unsubscribe.
                _gpsCaptureToken =
                    Mxp.Messenger.SubscribeOnMainThread<LocationCaptureEvent>(
                        OnLocationCaptureEvent);

                _subscribed = true;
            }
        }

        /// <summary>
        /// Unsubscribes this instance from related events.
        /// </summary>
        private void Unsubscribe()
        {
            if (_subscribed)
            {
                _leftButton.Click -= ButtonLeft_Click;
                _rightButton.Click -= ButtonRight_Click;
                _centerButton.Click -= ButtonCenter_Click;
                _leftLinearLayout.Click -= ButtonLeft_Click;
                _rightLinearLayout.Click -= ButtonRight_Click;

                if (_gpsCaptureToken != null)
                {
                    _gpsCaptureToken.Dispose();
                    _gpsCaptureToken = null;
                }

                _subscribed = false;
            }
        }

        /// <summary>
        /// Updates the user interface for status.
        /// </summary>
        private void UpdateViewForStatus(
            MobileStatus status,
            bool capturingGps)
        {
            // Until DetailsViewModel has created the view model there is nothing to show, so
            // status and progress changes are not drawn yet.
            if (ViewModel == null)
            {
                return;
            }

            //determine if it is capturing
            var displayingProgress = capturingGps || !ViewModel.DisplayProgress;
            // AwaitingCompletion shows the bar at half opacity to set it apart from the other states.
            var alpha = status == MobileStatus.AwaitingCompletion ?
                0.5f :
                1.0f;

            _progressBar.Visibility = displayingProgress ?
                ViewStates.Invisible :
                ViewStates.Visible;
            _progressBar.Progress = _progress;
            _progressBar.Alpha = alpha;

            Color color;

            if (capturingGps)
            {
                // During capture the left button shows the GPS image and the right button is Gone,
                // so the center button takes the freed space.
                _leftButton.SetImageResource(Resource.Drawable.ic_gps_b);
                _rightButton.Visibility = ViewStates.Gone;
            }
            else
            {
                //Update left button
                var leftButtonImage = FetchLeftButtonImageForStatus(status);

                if (leftButtonImage != null)
                {
                    _leftButton.Visibility = ViewStates.Visible;
                    _leftButton.SetImageResource(leftButtonImage.Value);
                }
                else
                {
                    _leftButton.Visibility = ViewStates.Invisible;
                }

                //Update right button
                var rightButtonImage = FetchRightButtonImageForStatus(status);

                if (rightButtonImage != null)
                {
                    _rightButton.Visibility = ViewStates.Visible;
                    _rightButton.SetImageResource(rightButtonImage.Value);
                }
                else
                {
                    _rightButton.Visibility = ViewStates.Invisible;
                }
            }

            //set color
            color = FetchColorForStatus(status);
            SetBackgroundColor(color);

            //set message
            ViewModel.UpdateMessage(
                capturingGps);
            _centerButton.SetText(
                ViewModel.Message,
                TextView.BufferType.Normal);
            _centerButton.SetBackgroundColor(color);

            //button hidden while on site
            _centerButton.Visibility =
                Status == MobileStatus.Started &&
                !capturingGps ?
                ViewStates.Gone :
                ViewStates.Visible;
        }

        /// <summary>
        /// Handles the Click event of the ButtonCenter control.
        /// </summary>
        /// 
        /// <param name="sender">The source of the event.</param>
        /// <param name="e"> The <see cref="EventArgs" /> instance containing the event
        /// data.</param>
        private void ButtonCenter_Click(
            object sender,
            EventArgs e)
        {
            // The null-conditional call ignores clicks that arrive before the view model exists.
            ViewModel?.ExecuteCenterButtonCommand();
        }

        /// <summary>
        /// Handles the Click event of the ButtonLeft control.
        /// </summary>
        /// 
        /// <param name="sender">The source of the event.</param>
        /// <param name="e"> The <see cref="EventArgs" /> instance containing the event
        /// data.</param>
        private void ButtonLeft_Click(
            object sender,
            EventArgs e)
        {
            ViewModel?.ExecuteLeftButtonCommand();
        }

        /// <summary>
        /// Handles the Click event of the ButtonRight control.
        /// </summary>
        /// 
        /// <param name="sender">The source of the event.</param>
        /// <param name="e"> The <see cref="EventArgs" /> instance containing the event
        /// data.</param>
        private void ButtonRight_Click(
            object sender,
            EventArgs e)
        {
            ViewModel?.ExecuteRightButtonCommand();
        }

        #endregion
    }
}
