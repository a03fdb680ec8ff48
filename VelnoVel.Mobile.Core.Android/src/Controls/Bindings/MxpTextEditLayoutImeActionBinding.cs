/*
 * One-way "ImeAction" binding that hooks the editor action event of the EditText inside an
 * MxpTextEditLayout (its TextEdit) and, on each action, runs the bound ICommand with the editor's
 * current text.
 */
using System;
using System.Windows.Input;
using AndroidX.AppCompat.Widget;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

namespace VelnoVel.Mobile.Core.Controls.Bindings
{
	public class MxpTextEditLayoutImeActionBinding : MvxAndroidTargetBinding
	{
		private ICommand _command;

		public MxpTextEditLayoutImeActionBinding(MxpTextEditLayout textEditLayout) : base(textEditLayout)
		{
			if (textEditLayout == null)
			{
				Mxp.Logger.Error("Mxp: MxpTextEditLayoutImeActionBinding: editText is null");
				return;
			}

			// Subscribes once, here in the constructor; _subscribed lets Dispose unhook only what
			// was hooked, and stays false when the layout was null.
			textEditLayout.TextEdit.EditorAction += EditText_EditorAction;
			_subscribed = true;
		}

		public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

		public override Type TargetType => typeof(ICommand);

		protected MxpTextEditLayout EditText => Target as MxpTextEditLayout;

		public static void Register(MvvmCross.Binding.Bindings.Target.Construction.IMvxTargetBindingFactoryRegistry registry)
		{
			registry.RegisterCustomBindingFactory<MxpTextEditLayout>(
				"ImeAction",
				et => new MxpTextEditLayoutImeActionBinding(et));
		}

		protected override void Dispose(bool isDisposing)
		{
			if (isDisposing)
			{
				var view = EditText;
				if (view != null && _subscribed)
				{
					view.TextEdit.EditorAction -= EditText_EditorAction;
				}
			}

			base.Dispose(isDisposing);
		}

		protected override void SetValueImpl(object target, object value)
		{
			_command = (ICommand)value;
		}

		/// <summary>
		/// Reports the action id, then marks every action as handled so Android's default handling
		/// for it is skipped; with no command bound, only the report happens.
		/// </summary>
		private void EditText_EditorAction(object sender, TextView.EditorActionEventArgs args)
		{
			FireValueChanged(args.ActionId);
			args.Handled = true;

			_command?.Execute(((Android.Widget.EditText)sender).Text);
		}

		private readonly bool _subscribed;
	}
}
