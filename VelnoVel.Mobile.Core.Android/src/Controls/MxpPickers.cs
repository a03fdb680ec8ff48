/*
 * Shows date/time and duration pickers as dialogs whose answers come back as tasks. An extension
 * method resolves the picker's listener from the IoC container, calls Begin to get a fresh pending
 * task, then shows the dialog fragment. The fragment resolves the listener again and reports OK,
 * Cancel or back to it, which completes the task. The task completes only if the container returns
 * the same listener instance both times.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using AndroidX.Fragment.App;
using VelnoVel.Mobile.Core.Resources;
using VelnoVel.Mobile.Core.Views.Fragments;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using AppCompatDialogFragment = AndroidX.AppCompat.App.AppCompatDialogFragment;

namespace VelnoVel.Mobile.Core.Controls
{
    public class MxpDateTimePickerResult
    {
        public MxpDateTimePickerResult(DateTime? dateTimePicked)
        {
            DateTimePicked = dateTimePicked;
            // Cancelled exactly when no date came back, so a cancel is the only way to get a null
            // DateTimePicked.
            IsCancelled = dateTimePicked == null;
        }

        public DateTime? DateTimePicked { get; }

        public bool IsCancelled { get; }
    }

    public class MxpDurationPickerDialogResult
    {
        public MxpDurationPickerDialogResult(int? durationPicked)
        {
            DurationPicked = durationPicked;
            // The same rule as for dates: no duration means cancelled. A picked duration of 0
            // minutes is not cancelled.
            IsCancelled = durationPicked == null;
        }

        public int? DurationPicked { get; }

        public bool IsCancelled { get; }
    }

    /// <summary>
    /// The listener the date/time picker dialog answers; it completes the task of the picker being shown.
    /// </summary>
    public class MxpDateTimePickerDialogInterface : IMxpDateTimePickerListener
    {
        /// <summary>
        /// The task of the dialog now showing; null until the first Begin. TrySetResult completes
        /// it at most once, so a cancel after OK changes nothing.
        /// </summary>
        private TaskCompletionSource<MxpDateTimePickerResult> _pending;

        public void OnDateTimeSet(DateTime dateTime) => _pending?.TrySetResult(new MxpDateTimePickerResult(dateTime));

        public void OnCancel() => _pending?.TrySetResult(new MxpDateTimePickerResult(null));

        internal Task<MxpDateTimePickerResult> Begin()
        {
            // Completes any earlier, still-pending task as cancelled before replacing it, so its
            // awaiter is not left waiting forever.
            OnCancel();
            // Continuations run asynchronously, so code awaiting the result does not run inside
            // the dialog's button handler.
            _pending = new TaskCompletionSource<MxpDateTimePickerResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            return _pending.Task;
        }
    }

    /// <summary>
    /// The listener the duration picker dialog answers; it completes the task of the picker being shown.
    /// </summary>
    public class MxpDurationPickerDialogInterface : IMxpDurationPickerListener
    {
        private TaskCompletionSource<MxpDurationPickerDialogResult> _pending;

        public void OnDurationSet(int durationInMinutes) => _pending?.TrySetResult(new MxpDurationPickerDialogResult(durationInMinutes));

        public void OnCancel() => _pending?.TrySetResult(new MxpDurationPickerDialogResult(null));

        internal Task<MxpDurationPickerDialogResult> Begin()
        {
            // The same order as for dates: cancel the previous task, then start a new one.
            OnCancel();
            _pending = new TaskCompletionSource<MxpDurationPickerDialogResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            return _pending.Task;
        }
    }

    public static class MxpPickerExtensions
    {
        /// <summary>
        /// Shows a date picker (and a time picker with showTime) starting at dateTime, or now; completes with the
        /// date picked, or cancelled.
        /// </summary>
        public static Task<MxpDateTimePickerResult> ShowDateTimePickerDialogAsync(this FragmentActivity activity, DateTime? dateTime, bool showTime = false)
        {
            // The cast needs the container to hand out this concrete class for the interface.
            // Begin must run before the dialog shows, so the task exists when the dialog answers.
            var listener = (MxpDateTimePickerDialogInterface)Mxp.IoC.Resolve<IMxpDateTimePickerListener>();
            var result = listener.Begin();
            activity.SupportFragmentManager.ShowDialogFragment("MxpDateTimePicker",
                () => MxpDateTimePickerDialogFragment.NewInstance(activity, dateTime ?? DateTime.Now, showTime), addToBackStack: false);
            return result;
        }

        /// <summary>
        /// Shows a duration picker (hours and minutes) starting at durationInMinutes; completes with the minutes
        /// picked, or cancelled.
        /// </summary>
        public static Task<MxpDurationPickerDialogResult> ShowDurationPickerDialogAsync(this FragmentActivity activity, int durationInMinutes)
        {
            // Follows the same steps as the date picker: resolve the listener, call Begin, then
            // show the dialog.
            var listener = (MxpDurationPickerDialogInterface)Mxp.IoC.Resolve<IMxpDurationPickerListener>();
            var result = listener.Begin();
            activity.SupportFragmentManager.ShowDialogFragment("MxpDurationPicker",
                () => MxpDurationPickerDialogFragment.NewInstance(activity, durationInMinutes), addToBackStack: false);
            return result;
        }
    }

    [Register("velnovel.mobile.core.controls.MxpDateTimePickerDialogFragment")]
    public class MxpDateTimePickerDialogFragment : AppCompatDialogFragment
    {
        private const string ArgTicks = "__Ticks";
        private const string ArgShowTime = "__ShowTime";

        public MxpDateTimePickerDialogFragment()
        {
        }

        protected MxpDateTimePickerDialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Resolved on each use rather than held, so a fragment that Android recreates still
        /// reaches the listener the container gives out.
        /// </summary>
        private IMxpDateTimePickerListener Listener => Mxp.IoC.Resolve<IMxpDateTimePickerListener>();

        public static MxpDateTimePickerDialogFragment NewInstance(FragmentActivity activity, DateTime dateTime, bool showTime)
        {
            var arguments = new Bundle();
            // Stored as ticks because the bundle holds a long. When it is read back, the DateTime
            // has kind Unspecified.
            arguments.PutLong(ArgTicks, dateTime.Ticks);
            arguments.PutBoolean(ArgShowTime, showTime);
            return activity.NewFragment<MxpDateTimePickerDialogFragment>(arguments);
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var dateTime = new DateTime(Arguments.GetLong(ArgTicks));
            var layout = new LinearLayout(Activity) { Orientation = Orientation.Vertical };
            var datePicker = new DatePicker(Activity);
            // Android's DatePicker counts months from 0, so March (3) is passed as 2.
            datePicker.UpdateDate(dateTime.Year, dateTime.Month - 1, dateTime.Day);
            layout.AddView(datePicker);
            TimePicker timePicker = null;
            if (Arguments.GetBoolean(ArgShowTime))
            {
                timePicker = new TimePicker(Activity) { Hour = dateTime.Hour, Minute = dateTime.Minute };
                layout.AddView(timePicker);
            }

            return new AlertDialog.Builder(Activity)
                .SetView(layout)
                .SetPositiveButton(CoreResources.ButtonOk, (sender, args) =>
                {
                    var date = datePicker.DateTime.Date;
                    // Only the date part of the date picker is used, and the time picker's hour
                    // and minute are added to it: 14:30 gives that date plus 14 hours and 30
                    // minutes.
                    Listener.OnDateTimeSet(timePicker == null ? date : date.AddHours(timePicker.Hour).AddMinutes(timePicker.Minute));
                })
                .SetNegativeButton(CoreResources.ButtonCancel, (sender, args) => Listener.OnCancel())
                .Create();
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            base.OnCancel(dialog);
            // A back press or a touch outside the dialog reports a cancel; the negative button
            // reports it through its own handler.
            Listener.OnCancel();
        }
    }

    [Register("velnovel.mobile.core.controls.MxpDurationPickerDialogFragment")]
    public class MxpDurationPickerDialogFragment : AppCompatDialogFragment
    {
        private const string ArgMinutes = "__Minutes";

        public MxpDurationPickerDialogFragment()
        {
        }

        protected MxpDurationPickerDialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        private IMxpDurationPickerListener Listener => Mxp.IoC.Resolve<IMxpDurationPickerListener>();

        public static MxpDurationPickerDialogFragment NewInstance(FragmentActivity activity, int durationInMinutes)
        {
            var arguments = new Bundle();
            arguments.PutInt(ArgMinutes, durationInMinutes);
            return activity.NewFragment<MxpDurationPickerDialogFragment>(arguments);
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var minutes = Arguments.GetInt(ArgMinutes);
            // Splits the minutes into the picker's hours and minutes: 135 becomes 2 and 15, and OK
            // gives 2 * 60 + 15 = 135 back.
            var timePicker = new TimePicker(Activity) { Hour = minutes / 60, Minute = minutes % 60 };
            return new AlertDialog.Builder(Activity)
                .SetView(timePicker)
                .SetPositiveButton(CoreResources.ButtonOk, (sender, args) => Listener.OnDurationSet(timePicker.Hour * 60 + timePicker.Minute))
                .SetNegativeButton(CoreResources.ButtonCancel, (sender, args) => Listener.OnCancel())
                .Create();
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            base.OnCancel(dialog);
            Listener.OnCancel();
        }
    }
}
