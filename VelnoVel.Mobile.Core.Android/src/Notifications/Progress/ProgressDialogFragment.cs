/*
 * Shows a non-cancelable progress dialog built from a spinner layout with a message line.
 * NewInstance puts the starting values in the arguments bundle. OnCreate reads them, or after
 * recreation reads the saved message and progress, and OnCreateDialog inflates the layout and
 * shows the message. UpdateProgress changes the stored values and the visible text, and
 * OnSaveInstanceState keeps the latest values for the next recreation.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using AndroidXDialogFragment = AndroidX.AppCompat.App.AppCompatDialogFragment;
using AndroidXFragmentActivity = AndroidX.Fragment.App.FragmentActivity;
using VelnoVel.Mobile.Core.Views.Fragments;

namespace VelnoVel.Mobile.Core.Notifications.Progress
{
	[Register("velnovel.mobile.core.notifications.progress.ProgressDialogFragment")]
	public class ProgressDialogFragment : AndroidXDialogFragment
	{
		public ProgressDialogFragment()
		{
		}

		public ProgressDialogFragment(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		public bool Indeterminate { get; private set; }

		public string Message { get; set; }

		public int Progress { get; set; }

		public string Title { get; private set; }

		private ProgressBar ProgressBar { get; set; }

		private TextView ProgressText { get; set; }

		public static ProgressDialogFragment NewInstance(AndroidXFragmentActivity context,
			bool indeterminate, string message, string title, int progress)
		{
			var arguments = new Bundle();
			arguments.PutBoolean(ProgressIndeterminate, indeterminate);
			arguments.PutString(ProgressMessage, message);
			arguments.PutString(ProgressTitle, title);
			arguments.PutInt(ProgressProgress, progress);

			return context.NewFragment<ProgressDialogFragment>(arguments);
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			Indeterminate = Arguments.GetBoolean(ProgressIndeterminate);
			Title = Arguments.GetString(ProgressTitle);

			// Arguments hold only the values from NewInstance, so after recreation the saved
			// values are used to keep later updates. For example, a dialog created with "Loading",
			// 0, updated to "Saving", 50, and then rotated gets "Saving", 50 back in OnCreate.
			if (savedInstanceState == null)
			{
				Message = Arguments.GetString(ProgressMessage);
				Progress = Arguments.GetInt(ProgressProgress);
			}
			else
			{
				Message = savedInstanceState.GetString(ProgressMessage);
				Progress = savedInstanceState.GetInt(ProgressProgress);
			}

			Cancelable = false;
		}

		public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			var builder = new AlertDialog.Builder(Activity, Theme);
			var view = Activity.LayoutInflater.Inflate(Resource.Layout.control_progress_spinner, null);
			ProgressBar = view.FindViewById<ProgressBar>(Resource.Id.progress_bar);
			ProgressText = view.FindViewById<TextView>(Resource.Id.progress_text);
			ProgressText.Text = Message;
			builder.SetView(view);

			var dialog = builder.Create();
			return dialog;
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			outState.PutString(ProgressMessage, Message);
			outState.PutInt(ProgressProgress, Progress);

			base.OnSaveInstanceState(outState);
		}

		/// <summary>
		/// The presenter calls this on the fragment it finds by tag. ProgressText is assigned in
		/// OnCreateDialog, which must have run first.
		/// </summary>
		internal void UpdateProgress(string message, int progress)
		{
			Message = message;
			Progress = progress;

			ProgressText.Text = Message;
		}

        /// <summary>
        /// These keys serve both the arguments bundle and the saved-state bundle; the two are
        /// separate bundles, so the shared names do not clash.
        /// </summary>
        private const string ProgressIndeterminate = "__Indeterminate";
        private const string ProgressMessage = "__Message";
        private const string ProgressProgress = "__Progress";
        private const string ProgressTitle = "__Title";
    }
}
