/*
 * Holds methods that reference events, properties and constructors of Android widgets, the
 * collection and property change interfaces, ICommand and MvvmCross types. Those references make
 * the members statically used, so the Xamarin.Android linker keeps members that MvvmCross bindings
 * otherwise reach only by reflection. Only the member references matter; what each body would do
 * if run is incidental.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Input;
using Android.App;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.IoC;

namespace VelnoVel.Mobile.Core
{
    public class LinkerPleaseInclude
    {
        public void Include(Button button)
        {
            button.Click += (s, e) => {
                // Reading and assigning Text in one expression references both the getter and the
                // setter, and appending an empty string leaves the value unchanged.
                button.Text = button.Text + "";
            };
        }
        public void Include(CheckBox checkBox)
        {
            checkBox.CheckedChange += (sender, args) => {
                // Toggling Checked touches both accessors, and the subscription keeps the
                // CheckedChange event.
                checkBox.Checked = !checkBox.Checked;
            };
        }
        public void Include(Switch @switch)
        {
            @switch.CheckedChange += (sender, args) => {
                @switch.Checked = !@switch.Checked;
            };
        }
        public void Include(View view)
        {
            view.Click += (s, e) => {
                view.ContentDescription = view.ContentDescription + "";
            };
        }
        public void Include(TextView text)
        {
            // The Hint line runs outside the handler and references Hint directly, while the
            // handler keeps TextChanged and the Text accessors.
            text.Hint = text.Hint + "";
            text.TextChanged += (sender, args) => {
                text.Text = text.Text + "";
            };
        }
        public void Include(CheckedTextView text)
        {
            text.Hint = text.Hint + "";
            text.TextChanged += (sender, args) => {
                text.Text = text.Text + "";
            };
        }
        public void Include(CompoundButton cb)
        {
            cb.CheckedChange += (sender, args) => {
                cb.Checked = !cb.Checked;
            };
        }
        public void Include(SeekBar sb)
        {
            sb.ProgressChanged += (sender, args) => {
                // The increment reads and writes Progress, covering both accessors along with the
                // ProgressChanged event.
                sb.Progress++;
            };
        }
        public void Include(Activity act)
        {
            act.Title = act.Title + "";
        }

        public void Include(INotifyCollectionChanged changed)
        {
            changed.CollectionChanged += (s, e) => {
                // The interpolated string only reads each NotifyCollectionChangedEventArgs
                // property; the result is discarded.
                var test = $"{e.Action}{e.NewItems}{e.NewStartingIndex}{e.OldItems}{e.OldStartingIndex}";
            };
        }

        public void Include(ICommand command)
        {
            command.CanExecuteChanged += (s, e) => {
                // Calling CanExecute and then Execute with a null parameter references the
                // ICommand members that command bindings invoke.
                if (command.CanExecute(null)) {
                    command.Execute(null);
                }
            };
        }

        public void Include(MvxPropertyInjector injector)
        {
            // Assigning a new instance to the parameter references the parameterless constructor;
            // the caller's object is not affected.
            injector = new MvxPropertyInjector();
        }

        public void Include(INotifyPropertyChanged changed)
        {
            changed.PropertyChanged += (sender, e) => {
                var name = e.PropertyName;
            };
        }

        public void Include(MvxTaskBasedBindingContext context)
        {
            context.Dispose();
            // Both the instance Dispose and the parameterless constructor are referenced here.
            new MvxTaskBasedBindingContext().Dispose();
        }

        public void Include(ViewPager viewPager)
        {
            var currentItem = viewPager.CurrentItem;
        }

        public void Include(Android.Widget.TableRow tableRow)
        {
            // Each padding getter is read into an unused local just to reference it.
            var paddingBottom = tableRow.PaddingBottom;
            var paddingLeft = tableRow.PaddingLeft;
            var paddingRight = tableRow.PaddingRight;
            var paddingTop = tableRow.PaddingTop;
        }

        /// <summary>
        /// The methods from here on toggle Enabled, and some also touch Error or Typeface, so those
        /// accessors are referenced for each widget type.
        /// </summary>
        public void IncludeButton(Button button)
        {
            button.Enabled = !button.Enabled;
        }
        public void IncludeCheckBox(CheckBox checkBox)
        {
            checkBox.Enabled = !checkBox.Enabled;
        }
        public void IncludeCheckedTextView(CheckedTextView text)
        {
            text.Enabled = !text.Enabled;
        }
        public void IncludeEditText(EditText text)
        {
            text.Error = text.Error + "";
            text.Enabled = !text.Enabled;
            var typeface = text.Typeface;
        }
        public void IncludeSwitch(Switch @switch)
        {
            @switch.Enabled = !@switch.Enabled;
        }
        public void IncludeTextView(TextView text)
        {
            text.Error = text.Error + "";
            text.Enabled = !text.Enabled;
            var typeface = text.Typeface;
        }
    }
}
