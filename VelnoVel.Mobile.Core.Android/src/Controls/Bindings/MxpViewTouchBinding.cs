using System;
using System.Windows.Input;
using Android.Views;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.WeakSubscription;

namespace VelnoVel.Mobile.Core.Controls.Bindings
{
	/// <summary>
	/// Custom touch binding - sets the <see cref="View.Touch"/> event of a
	/// <see cref="View"/> to a <see cref="ICommand"/> instance in the
	/// viewmodel.
	/// </summary>
	public class MxpViewTouchBinding : MvxAndroidTargetBinding
	{
		private readonly EventHandler<EventArgs> _canExecuteEventHandler;

		/// <summary>
		/// MvxWeakSubscription for the <see cref="ICommand.CanExecuteChanged" /> event, so the view
		/// can be informed when the CanExecute value of the <see cref="ICommand" />
		/// associated with the View has been updated.
		/// </summary>
		private IDisposable _canExecuteSubscription;

		private ICommand _command;

		/// <summary>
		/// Initializes a new instance of the <see cref="MxpViewTouchBinding" /> class.
		/// </summary>
		/// <param name="view">The target view.</param>
		public MxpViewTouchBinding(View view)
			: base(view)
		{
			_canExecuteEventHandler = OnCanExecuteChanged;
			// Attached for the binding's whole life; Dispose detaches it.
			view.Touch += ViewOnTouch;
		}

		public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

		/// <summary>
		/// Gets the type of the target.
		/// </summary>
		/// <value>
		/// The type of the target.
		/// </value>
		public override Type TargetType => typeof(ICommand);

		/// <summary>
		/// Gets the target <see cref="View" />.
		/// </summary>
		/// <value>
		/// The <see cref="View" />.
		/// </value>
		protected View View => (View)Target;

		/// <summary>
		/// Dispose the binding and break all references. 
		/// It will also unsubscribe to any known events. 
		/// </summary>
		protected override void Dispose(bool isDisposing)
		{
			if (isDisposing)
			{
				View view = View;
				if (view != null)
				{
					view.Touch -= ViewOnTouch;
				}

				if (_canExecuteSubscription != null)
				{
					_canExecuteSubscription.Dispose();
					_canExecuteSubscription = null;
				}
			}

			base.Dispose(isDisposing);
		}

		/// <summary>
		/// Sets the value of the <see cref="View" />'s Touch handler to the passed value
		/// </summary>
		/// <param name="target">The target view.</param>
		/// <param name="value">The value to set.</param>
		protected override void SetValueImpl(object target, object value)
		{
			// Drops the old command's subscription first, so its CanExecuteChanged no longer
			// changes this view's enabled state.
			if (_canExecuteSubscription != null)
			{
				_canExecuteSubscription.Dispose();
				_canExecuteSubscription = null;
			}

			// A null or non-command value leaves _command null, which disables the view below.
			_command = value as ICommand;
			if (_command != null)
			{
				// The subscription is weak, so the command does not keep this binding and its view
				// alive.
				_canExecuteSubscription = _command.WeakSubscribe(_canExecuteEventHandler);
			}

			RefreshEnabledState();
		}

		/// <summary>
		/// Refreshes the state of the View.Enabled property based on whether the view contains a valid delegate,
		/// and whether the last <see cref="ICommand.CanExecute" /> was successful.
		/// </summary>
		private void RefreshEnabledState()
		{
			View view = View;
			if (view == null)
			{
				return;
			}

			// The view is enabled only while a command is bound and CanExecute(null) returns true.
			var newEnabled = false;
			if (_command != null)
			{
				newEnabled = _command.CanExecute(null);
			}

			view.Enabled = newEnabled;
		}

		/// <summary>
		/// the ICommand's CanExecute method has changed - refresh the enabled state
		/// </summary>
		private void OnCanExecuteChanged(object sender, EventArgs e)
		{
			RefreshEnabledState();
		}

		/// <summary>
		/// executes the ICommand if it is available
		/// </summary>
		private void ViewOnTouch(object sender, EventArgs args)
		{
			// Touch is raised for every motion event of a gesture (down, each move, up). One
			// gesture can therefore run the command several times.
			if (_command == null)
			{
				return;
			}

			// CanExecute is checked again at touch time, because the enabled state may lag behind
			// the command.
			if (!_command.CanExecute(null))
			{
				return;
			}

			_command.Execute(null);
		}
	}
}
