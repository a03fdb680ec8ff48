/*
 * Connects a spinner's selected item to a view-model value in both directions. SetValueImpl
 * searches the adapter for an item equal to the incoming value and selects its position. The
 * ItemSelected handler added in SubscribeToEvents reports each selection back, and Dispose removes
 * that handler. Both directions compare unwrapped items.
 */
using System;
using AndroidX.AppCompat.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Platforms.Android.Binding.Target;

namespace VelnoVel.Mobile.Core.Controls.Bindings
{
    /// <summary>
    /// Two-way SelectedItem of a spinner: a value from the view model selects the adapter item equal to it, and a
    /// selection goes back as the selected item.
    /// </summary>
    public class MxpAppCompatSpinnerSelectedItemBinding : MvxAndroidTargetBinding
    {
        /// <summary>
        /// Keeps the ItemSelected handler from being added twice and tells Dispose whether there is
        /// one to remove.
        /// </summary>
        private bool _subscribed;

        public MxpAppCompatSpinnerSelectedItemBinding(AppCompatSpinner spinner) : base(spinner)
        {
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        public override Type TargetType => typeof(object);

        protected AppCompatSpinner Spinner => Target as AppCompatSpinner;

        public static void Register(IMvxTargetBindingFactoryRegistry registry)
        {
            registry.RegisterCustomBindingFactory<AppCompatSpinner>(
                "SelectedItem",
                spinner => new MxpAppCompatSpinnerSelectedItemBinding(spinner));
        }

        public override void SubscribeToEvents()
        {
            if (Spinner == null || _subscribed)
                return;
            Spinner.ItemSelected += OnItemSelected;
            _subscribed = true;
        }

        protected override void SetValueImpl(object target, object value)
        {
            var spinner = (AppCompatSpinner)target;
            var adapter = spinner.Adapter;
            if (adapter == null)
                return;
            // A linear search by Equals. With no equal item, or no adapter, the current selection
            // stays as it is. For value "B" over items A, B, C, position 1 is selected.
            for (var position = 0; position < adapter.Count; position++)
            {
                if (Equals(Unwrap(adapter.GetItem(position)), value))
                {
                    spinner.SetSelection(position);
                    return;
                }
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _subscribed && Spinner != null)
                Spinner.ItemSelected -= OnItemSelected;
            _subscribed = false;
            base.Dispose(isDisposing);
        }

        /// <summary>
        /// An adapter item that wraps a .NET object is compared and reported as the wrapped value,
        /// so it can equal the view model's own object.
        /// </summary>
        private static object Unwrap(Java.Lang.Object item) => item is Java.Lang.JavaObjectWrapper wrapper ? wrapper.Value : item;

        private void OnItemSelected(object sender, Android.Widget.AdapterView.ItemSelectedEventArgs e)
        {
            FireValueChanged(Unwrap(Spinner?.SelectedItem));
        }
    }
}
