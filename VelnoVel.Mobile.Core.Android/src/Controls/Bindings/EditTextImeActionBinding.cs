using System;
using System.Windows.Input;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

namespace VelnoVel.Mobile.Core.Controls.Bindings
{
	/// <summary>
	///     Imeaction binding class.
	/// </summary>
	public class EditTextImeActionBinding : MvxAndroidTargetBinding
	{
		private ICommand _command;

		/// <summary>
		///     Initializes a new instance of the EditTextImeActionBinding class.
		/// </summary>
		/// <param name="editText">Edit text.</param>
		public EditTextImeActionBinding(EditText editText) : base(editText)
		{
			if (editText == null)
			{
				Mxp.Logger.Error("Mxp: EditTextImeActionBinding: editText is null");
				return;
			}

			// Attached at construction, so key presses are caught for the binding's whole life;
			// Dispose detaches it.
			editText.EditorAction += EditText_EditorAction;
			_subscribed = true;
		}

		/// <summary>
		///     Gets the default mode for the binding.
		/// </summary>
		/// <value>The default mode.</value>
		public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

		/// <summary>
		///     Gets the type of the target view.
		/// </summary>
		public override Type TargetType => typeof(ICommand);

		/// <summary>
		///     Gets the edit text.
		/// </summary>
		/// <value>The edit text.</value>
		protected EditText EditText => Target as EditText;

		/// <summary>
		///     Register the imeaction binding with the registry.
		/// </summary>
		/// <param name="registry">Registry.</param>
		public static void Register(MvvmCross.Binding.Bindings.Target.Construction.IMvxTargetBindingFactoryRegistry registry)
		{
			// Registered on EditText. MxpTextEditLayout has its own ImeAction binding, which
			// attaches to its inner TextEdit.
			registry.RegisterCustomBindingFactory<EditText>(
				"ImeAction",
				et => new EditTextImeActionBinding(et));
		}

		/// <summary>
		///     Dispose all the resources used by the binding.
		/// </summary>
		/// <param name="isDisposing">True if it is running in Dispose() phase.</param>
		protected override void Dispose(bool isDisposing)
		{
			if (isDisposing)
			{
				EditText view = EditText;
				if ((view != null) && _subscribed)
				{
					view.EditorAction -= EditText_EditorAction;
				}
			}

			base.Dispose(isDisposing);
		}

		/// <summary>
		///     Set the value of the target.
		/// </summary>
		/// <param name="target">Target.</param>
		/// <param name="value">Value.</param>
		protected override void SetValueImpl(object target, object value)
		{
			// Any non-ICommand value throws InvalidCastException here.
			_command = (ICommand)value;
		}

		/// <summary>
		///     Raised when an editor action has been invoked.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="args">Arguments.</param>
		private void EditText_EditorAction(object sender, TextView.EditorActionEventArgs args)
		{
			// Reports the action id to the binding framework. It reaches the view model only in a
			// binding mode that updates the source.
			FireValueChanged(args.ActionId);
			// Handling the action keeps the keyboard from also doing its default step, such as
			// moving focus or closing.
			args.Handled = true;

			// The command gets the text as it is at the key press. A null command leaves the press
			// handled and ignored.
			_command?.Execute(((EditText)sender).Text);
		}

		/// <summary>
		///     Subscribed flag.
		/// </summary>
		private readonly bool _subscribed;
	}
}
