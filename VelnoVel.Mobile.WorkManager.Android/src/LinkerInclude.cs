using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Input;

using Android.App;
using Android.Text;
using Android.Widget;

using AndroidX.AppCompat.Widget;

using MvvmCross.Binding.BindingContext;
using MvvmCross.IoC;

namespace VelnoVel.Mobile.WorkManager
{
	/// <summary>
	/// Extension to manage the work around for the Xamarin Linker
	/// The linker (tough it does some good stuff) commonly removes constructors
	/// (since it has no normal entry point and calls them dynamicly)
	/// We need the MvvmCross bindings to still have these constructors accesible.
	/// So below we help with this by suppressing for the linker that there is unused
	/// code.
	/// </summary>
	public class LinkerInclude
	{
		/// <summary>
		/// Nothing calls these methods; each body only touches the events and properties that
		/// bindings reach by reflection, so the linker sees them as used and keeps them.
		/// </summary>
		public void Include(SwitchCompat check)
		{
			// Subscribing to CheckedChange and assigning Checked keeps both the event and its
			// setter, which a two-way Checked binding needs.
			check.CheckedChange += (sender, args) => check.Checked = !check.Checked;
		}

		public void Include(Button button)
		{
			button.Click += (s, e) => button.Text = $"{button.Text}";
		}

		public void Include(CheckBox checkBox)
		{
			checkBox.CheckedChange += (sender, args) => checkBox.Checked = !checkBox.Checked;
		}

		public void Include(Switch @switch)
		{
			@switch.CheckedChange += (sender, args) => @switch.Checked = !@switch.Checked;
		}

		public void Include(Android.Views.View view)
		{
			view.Click += (s, e) => view.ContentDescription = $"{view.ContentDescription}";
		}

		public void Include(TextView text)
		{
			// AfterTextChanged is the event a two-way Text binding listens on; reading and writing
			// Text keeps its getter and setter.
			text.AfterTextChanged += (sender, args) => text.Text = $"{text.Text}";
			text.Hint = $"{text.Hint}";
		}

		public void Include(CheckedTextView text)
		{
			text.AfterTextChanged += (sender, args) => text.Text = $"{text.Text}";
			text.Hint = $"{text.Hint}";
		}

		public void Include(CompoundButton cb)
		{
			cb.CheckedChange += (sender, args) => cb.Checked = !cb.Checked;
		}

		public void Include(SeekBar sb)
		{
			// Touching both the event and the Progress setter keeps the members a two-way Progress
			// binding needs.
			sb.ProgressChanged += (sender, args) => sb.Progress += 1;
		}

		public void Include(Activity act)
		{
			act.Title = $"{act.Title}";
		}

		public void Include(INotifyCollectionChanged changed)
		{
			changed.CollectionChanged += (s, e) =>
			{
				// Every event-args property is read so that collection-bound list adapters can
				// still reach them after linking.
				var what = $"{e.Action}{e.NewItems}{e.NewStartingIndex}{e.OldItems}{e.OldStartingIndex}";
			};
		}

		public void Include(ICommand command)
		{
			command.CanExecuteChanged += (s, e) =>
			{
				// CanExecute, Execute and CanExecuteChanged are all referenced here, since command
				// bindings call all three.
				if (command.CanExecute(null))
				{
					command.Execute(null);
				}
			};
		}

		public void Include(INotifyPropertyChanged changed)
		{
			changed.PropertyChanged += (sender, e) =>
			{
				var test = e.PropertyName;
			};
		}

		/// <summary>
		/// Creating the calendar keeps ThaiBuddhistCalendar in the build; it runs only when the
		/// device locale is th_TH.
		/// </summary>
		private static void InitThaiCalendarCrashFix()
		{
			//https://bugzilla.xamarin.com/show_bug.cgi?id=45083
			if (Java.Util.Locale.Default.ToString() == "th_TH")
			{
				_ = new System.Globalization.ThaiBuddhistCalendar();
			}
		}

		/// <summary>
		/// Referencing the constructor keeps it for property injection, which creates this type by
		/// reflection.
		/// </summary>
		public void Include(MvxPropertyInjector injector) =>
			injector = new MvxPropertyInjector();

		public void Include(MvxTaskBasedBindingContext context)
		{
			context.Dispose();
			// The parameterless constructor and Dispose are both referenced so that the binding
			// context can be created and torn down by reflection.
			new MvxTaskBasedBindingContext().Dispose();
		}
	}
}
