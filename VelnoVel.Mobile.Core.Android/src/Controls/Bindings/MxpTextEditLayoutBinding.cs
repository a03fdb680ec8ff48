/*
 * Two-way MvvmCross "Text" binding for MxpTextEditLayout. View-model strings are written to the
 * control's Text, and the control's TextChanged event pushes its text back through
 * FireValueChanged. The event is hooked in SubscribeToEvents rather than the constructor, and
 * _subscribed records whether Dispose has anything to unhook.
 */
using Android.Runtime;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.Extensions;
using System;

namespace VelnoVel.Mobile.Core.Controls.Bindings
{
	[Register("velnovel.mobile.core.controls.bindings.MxpTextEditLayoutBinding")]
	public class MxpTextEditLayoutBinding : MvxConvertingTargetBinding, IMvxEditableTextView
	{
		public MxpTextEditLayoutBinding(MxpTextEditLayout target) : base(target) { }

		public string CurrentText => View?.Text;

		public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

		public override Type TargetType => typeof(string);

		protected MxpTextEditLayout View => Target as MxpTextEditLayout;

		public static void Register(IMvxTargetBindingFactoryRegistry registry)
		{
			registry.RegisterCustomBindingFactory<MxpTextEditLayout>(
				"Text",
				view => new MxpTextEditLayoutBinding(view));
		}

		public override void SubscribeToEvents()
		{
			var view = View;
			if (view == null)
			{
				Mxp.Logger.Warn("Mvx: Error - MxpTextEditLayout is null in MxpTextEditLayoutBinding");
				return;
			}

			view.TextChanged += HandleEditTextValueChanged;
			_subscribed = true;
		}

		/// <summary>
		/// Unhooks TextChanged only when a subscription was made and the target is still available;
		/// clearing _subscribed makes a second dispose do nothing.
		/// </summary>
		protected override void Dispose(bool isDisposing)
		{
			base.Dispose(isDisposing);
			if (isDisposing)
			{
				var view = View;
				if(view != null && _subscribed)
				{
					view.TextChanged -= HandleEditTextValueChanged;
					_subscribed = false;
				}
			}
		}

		protected override void SetValueImpl(object target, object value)
		{
			MxpTextEditLayout view = (MxpTextEditLayout)target;
			if(view == null)
			{
				return;
			}
			view.Text = (string)value;
		}

		/// <summary>
		/// Skips the write when the current text and the new value parse to nearly the same number,
		/// e.g. "1.0" against "1", so text being typed is kept; the helper reads CurrentText.
		/// </summary>
		protected override bool ShouldSkipSetValueForViewSpecificReasons(object target, object value)
		{
			return this.ShouldSkipSetValueAsHaveNearlyIdenticalNumericText(target, value);
		}

		private void HandleEditTextValueChanged(object sender, EventArgs e)
		{
			MxpTextEditLayout view = View;
			if(view == null)
			{
				return;
			}
			FireValueChanged(view.Text);
		}

		private bool _subscribed;
	}
}
