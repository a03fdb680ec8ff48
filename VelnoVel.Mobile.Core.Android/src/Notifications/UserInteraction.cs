/*
 * Presents alert, confirmation, three-button, text-input and single-choice prompts, each as an
 * awaitable method plus a callback wrapper over it. Each Async method puts a new async listener in
 * the field for its kind and calls a Show method that posts the dialog fragment to the UI thread.
 * It then awaits the listener's task and clears the field. The class also implements the dialog
 * listener interfaces and forwards each click to the listener in the matching field. When the
 * activity cannot show a dialog, the posted action answers the captured listener itself, in place
 * of a click.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.Platforms.Android;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Notifications.Alerts;
using VelnoVel.Mobile.Core.Notifications.Confirmations;
using VelnoVel.Mobile.Core.Notifications.Input;
using VelnoVel.Mobile.Core.Notifications.Progress;
using VelnoVel.Mobile.Core.Notifications.Toasts;
using VelnoVel.Mobile.Core.Notifications.Snacks;
using Android.App;
using VelnoVel.Mobile.Core.Views.Fragments;
using Android.OS;

namespace VelnoVel.Mobile.Core.Notifications
{
	public class UserInteraction :
		IUserInteraction,
		IAlertDialogListener,
		IConfirmationDialogListener,
		IInputDialogListener,
		ISingleOptionPromptDialogListener
	{
		/// <summary>
		/// These callbacks forward to the pending call's listener; with no call pending, the field
		/// is null and the click is dropped.
		/// </summary>
		public void OnOkClick() => _alertDialogListener?.OnOkClick();

		public void OnNegativeButtonClick() => _confirmationDialogListener?.OnNegativeButtonClick();

		public void OnNeutralButtonClick() => _confirmationDialogListener?.OnNeutralButtonClick();

		public void OnPositiveButtonClick() => _confirmationDialogListener?.OnPositiveButtonClick();

		public void OnCancelClick() => _inputDialogListener?.OnCancelClick();

		public void OnOkClick(string input) => _inputDialogListener?.OnOkClick(input);

		public void OnItemClick(SingleOptionPromptResult result) => _singleOptionDialogListener?.OnItemClick(result);

		#region IUserInteraction Members

		/// <summary>
		/// The dialog is only posted to the UI thread, so this returns before the user can click;
		/// done runs once OK reaches this call's listener.
		/// </summary>
		public async void Alert(string message, Action done = null, string title = "", string okButton = "OK")
		{
			await AlertAsync(message, title, okButton);

			done?.Invoke();
		}

		/// <summary>
		/// Completes only when OnOkClick reaches this call's listener. If the activity cannot show
		/// the dialog, the task completes as if OK were pressed.
		/// </summary>
		public async Task AlertAsync(string message, string title = "", string okButton = "OK")
		{
			// One alert call is expected at a time: the field holds the newest call's listener,
			// and OK clicks go to it.
			_alertDialogListener = new AlertDialogAsyncListener();

			ShowAlert(message, title, okButton);

			await ((AlertDialogAsyncListener)_alertDialogListener).Task;

			// Clearing the field makes later OK clicks no-ops.
			_alertDialogListener = null;
		}

		/// <summary>
		/// ShowConfirmation only posts the dialog, so the call awaits ConfirmAsync, which returns
		/// on the click; okClicked runs only for Yes.
		/// </summary>
		public async void Confirm(string message, Action okClicked, string title = null,
							string okButton = "OK", string cancelButton = "Cancel")
		{
			if (await ConfirmAsync(message, title, okButton, cancelButton))
			{
				okClicked();
			}
		}

		public async void Confirm(string message, Action<bool> answer, string title = null,
							string okButton = "OK", string cancelButton = "Cancel")
		{
			// Answers once the user has pressed a button.
			answer(await ConfirmAsync(message, title, okButton, cancelButton));
		}

		public async Task<bool> ConfirmAsync(string message, string title = "",
											 string okButton = "OK", string cancelButton = "Cancel")
		{
			// This field is shared with ConfirmThreeButtonsAsync, so a confirmation of either kind
			// replaces the listener of the one pending.
			_confirmationDialogListener = new ConfirmationDialogAsyncListener();

			ShowConfirmation(message, title, okButton, cancelButton);

			// Awaits the click. A suspended activity skips the dialog and answers Cancel, which
			// gives false.
			ConfirmThreeButtonsResponse response =
				await ((ConfirmationDialogAsyncListener)_confirmationDialogListener).Task;

			_confirmationDialogListener = null;

			// Any response other than Yes gives false.
			return response == ConfirmThreeButtonsResponse.Yes;
		}

		/// <summary>
		/// Returns as soon as the dialog is posted; answer runs after the click.
		/// </summary>
		public async void ConfirmThreeButtons(string message, Action<ConfirmThreeButtonsResponse> answer, string title = null, 
		                                string positive = "Yes", string negative = "No", string neutral = "Maybe")
		{
			answer(await ConfirmThreeButtonsAsync(message, title, positive, negative, neutral));
		}

		public async Task<ConfirmThreeButtonsResponse> ConfirmThreeButtonsAsync(string message, string title = null, 
		                                                                        string positive = "Yes", string negative = "No", string neutral = "Maybe")
		{
			_confirmationDialogListener = new ConfirmationDialogAsyncListener();

			// Passes the neutral text, which ConfirmAsync leaves null.
			ShowConfirmation(message, title, positive, negative, neutral);

			ConfirmThreeButtonsResponse response =
				await ((ConfirmationDialogAsyncListener)_confirmationDialogListener).Task;

			_confirmationDialogListener = null;

			return response;
		}

		/// <summary>
		/// Response is read once OK or Cancel has been pressed; okClicked runs only for OK.
		/// </summary>
		public async void Input(string message, Action<string> okClicked,
						  string placeholder = null, string title = null, 
						  string okButton = "OK", string cancelButton = "Cancel", string initialText = null)
		{
			InputResponse response = await InputAsync(message, placeholder, title, okButton, cancelButton, initialText);

			if (response.Ok)
			{
				okClicked(response.Text);
			}
		}

		public async void Input(string message, Action<bool, string> answer,
						  string hint = null, string title = null, 
						  string okButton = "OK", string cancelButton = "Cancel",
						  string initialText = null)
		{
			InputResponse response = await InputAsync(message, hint, title, okButton, cancelButton, initialText);

			// On Cancel, Text is whatever OnCancelClick left, since that callback sets only Ok, so
			// answer gets the default value of Text.
			if (response.Ok)
			{
				answer(true, response.Text);
			}
			else
			{
				answer(false, response.Text);
			}
		}

		public async Task<InputResponse> InputAsync(string message, string placeholder = null, string title = null,
													string okButton = "OK", string cancelButton = "Cancel", string initialText = null)
		{
			// The field is replaced on each call and cleared after the await, so input clicks
			// reach only the newest pending call.
			_inputDialogListener = new InputDialogAsyncListener();

			ShowInput(message, placeholder, title, okButton, cancelButton, initialText);

			InputResponse response = await ((InputDialogAsyncListener)_inputDialogListener).Task;

			_inputDialogListener = null;

			return response;
		}

		public async void SingleOptionPrompt(string title, List<string> options, Action<SingleOptionPromptResult> selectedIndexAction)
		{
			// Result is read once an item has been chosen.
			selectedIndexAction(await SingleOptionPromptAsync(title, options));
		}

		public async Task<SingleOptionPromptResult> SingleOptionPromptAsync(string title, List<string> options)
		{
			// Follows the same set, show, await and clear sequence as the other prompts.
			_singleOptionDialogListener = new SingleOptionPromptAsyncDialogListener();

			ShowSingleOptionPrompt(title, options);

			var result = await ((SingleOptionPromptAsyncDialogListener)_singleOptionDialogListener).Task;

			_singleOptionDialogListener = null;

			return result;
		}
		#endregion

		/// <summary>
		/// Each field holds the listener of the pending call of its kind, or null; the async
		/// methods set it before showing the dialog and clear it after awaiting.
		/// </summary>
		private AlertDialogListener _alertDialogListener;

		private ConfirmationDialogListener _confirmationDialogListener;

		private InputDialogListener _inputDialogListener;

		private SingleOptionPromptDialogListener _singleOptionDialogListener;

		/// <summary>
		/// Resolved on each use, so the posted actions see the monitor that is registered when they
		/// run.
		/// </summary>
		private IMxpActivityMonitor ActivityMonitor => Mxp.IoC.Resolve<IMxpActivityMonitor>();

		private void ShowAlert(string message, string title, string okButton)
		{
			// Captured before posting, because the skip path must answer this call's listener even
			// if a later call has replaced the field by the time the action runs.
			var listener = _alertDialogListener;
			Application.SynchronizationContext.Post(ignored =>
			{
				// The check runs on the UI thread inside the posted action, so it tests the
				// activity at show time rather than at call time.
				if (ActivityMonitor.CanShowDialogFragment(out var currentActivity))
				{
					currentActivity.ShowDialogFragment("MxpAlertDialog",
														() => AlertDialogFragment.NewInstance(currentActivity, message, title, okButton),
														addToBackStack: false);
				}
				else
				{
					// Skipping answers this call's listener as the dialog's own cancel does, so the
					// caller does not wait for a dialog that never shows.
					Mxp.Logger.Warn("Mxp: Activity suspended. Skip showing MxpAlertDialog.");
					listener.OnOkClick();
				}
			}, null);
		}

		private void ShowConfirmation(string message, string title, string okButton, string cancelButton, string? neutralButton = null)
		{
			// Captured for the same reason as in ShowAlert.
			var listener = _confirmationDialogListener;
			Application.SynchronizationContext.Post(ignored =>
			{
				if (ActivityMonitor.CanShowDialogFragment(out var currentActivity))
				{
					currentActivity.ShowDialogFragment("MxpConfirmationDialog",
														() => ConfirmationDialogFragment.NewInstance(currentActivity, message, title, okButton, cancelButton, neutralButton),
														addToBackStack: false);
				}
				else
				{
					Mxp.Logger.Warn("Mxp: Activity suspended. Skip showing MxpConfirmationDialog.");
					// Skipping calls the neutral callback on this call's listener, the same path a
					// neutral-button click takes.
					listener.OnNeutralButtonClick();
				}
			}, null);
		}

		private void ShowInput(string message, string hint, string title, string okButton, string cancelButton, string initialText)
		{
			// Captured so that a skipped dialog answers this call's listener.
			var listener = _inputDialogListener;
			Application.SynchronizationContext.Post(ignored =>
			{
				if (ActivityMonitor.CanShowDialogFragment(out var currentActivity))
				{
					currentActivity.ShowDialogFragment("MxpInputDialog", 
					                                   () => VelnoVel.Mobile.Core.Notifications.Input.InputDialogFragment.NewInstance(currentActivity, message, title, hint, okButton, cancelButton, initialText),
					                                   addToBackStack: false);
				}
				else
				{
					Mxp.Logger.Warn("Mxp: Activity suspended. Skip showing MxpInputDialog.");
					// Skipping reports Cancel, so InputAsync returns a response with Ok set to
					// false.
					listener.OnCancelClick();
				}
			}, null);
		}

		private void ShowSingleOptionPrompt(string title, List<string> options)
		{
			// Checked before posting, so a null list fails in the calling method and not later in
			// the posted action.
			Check.Assert(options != null, () => "Options must be specified");
			var listener = _singleOptionDialogListener;

			Application.SynchronizationContext.Post(ignored =>
			{
				if (ActivityMonitor.CanShowDialogFragment(out var currentActivity))
				{
					// ToArray runs no earlier than the posted action, so the dialog gets the list
					// as it stands then, not as it was at call time.
					currentActivity.ShowDialogFragment("SingleOptionPromptDialogFragment",
														() => SingleOptionPromptDialogFragment.NewInstance(currentActivity, title, options.ToArray()),
														addToBackStack: false);
				}
				else
				{
					Mxp.Logger.Debug("Mxp: Activity suspended. Skip showing MxpSingleOptionPromptDialog.");
					// Skipping answers this call's listener with a result made from null and true,
					// in place of an item click.
					listener.OnItemClick(new SingleOptionPromptResult(null, true));
				}
			}, null);
		}
	}
}
