using System;
using AndroidX.RecyclerView.Widget;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
	/// <summary>
	/// Represents a dialog fragment that allows sorting and grouping.
	/// </summary>
	[Android.Runtime.Register("velnovel.mobile.workmanager.views.SortingGroupingDialogFragment")]
	public class SortingGroupingDialogFragment : MxpDialogFragment
	{
		private Button _buttonApply;
		private Button _buttonCancel;

		private RadioButton _buttonSortAscending;
		private RadioButton _buttonSortDescending;

		private MxpRecyclerView _recyclerViewSorting;
		private MxpRecyclerView _recyclerViewGrouping;

		/// <summary>
		/// Initializes a new instance of the <see cref="SortingGroupingDialogFragment"/> class.
		/// </summary>
		public SortingGroupingDialogFragment()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SortingGroupingDialogFragment"/>
		/// instance with the specified handle to the underlying Android instance.
		/// </summary>
		/// <param name="javaReference"></param>
		/// <param name="transfer"></param>
		public SortingGroupingDialogFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>
		/// Gets the sorting/grouping view model.
		/// </summary>
		public ISortingGroupingViewModel SortingGroupingViewModel => ViewModel as ISortingGroupingViewModel;

		/// <summary>
		/// Called to have the fragment instantiate its user interface view. 
		/// </summary>
		/// <param name="inflater">The LayoutInflater object that can be used to inflate any views in the fragment.</param>
		/// <param name="container">Container.</param>
		/// <param name="savedInstanceState">Saved instance state.</param>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = BindingInflate(Resource.Layout.fragment_dialog_sorting_grouping, inflater, container, false);

			// A single margin dimension, in pixels, spaces the tags of both lists.
			var spacingSortingGrouping = Resources.GetDimensionPixelSize(Resource.Dimension.margin);

			_recyclerViewSorting = view.FindViewById<MxpRecyclerView>(Resource.Id.work_sorting_grouping_sorting);
			// Sorting tags and grouping tags both scroll horizontally in one row.
			_recyclerViewSorting.SetLayoutManager(new LinearLayoutManager(Context) { Orientation = LinearLayoutManager.Horizontal });
			_recyclerViewSorting.AddItemDecoration(new TagItemDecoration(spacingSortingGrouping));

			_recyclerViewGrouping = view.FindViewById<MxpRecyclerView>(Resource.Id.work_sorting_grouping_grouping);
			_recyclerViewGrouping.SetLayoutManager(new LinearLayoutManager(Context) { Orientation = LinearLayoutManager.Horizontal });
			_recyclerViewGrouping.AddItemDecoration(new TagItemDecoration(spacingSortingGrouping));

			_buttonApply = view.FindViewById<Button>(Resource.Id.dialog_button_apply);
			_buttonApply.Click += ButtonApply_Click;

			_buttonCancel = view.FindViewById<Button>(Resource.Id.dialog_button_cancel);
			_buttonCancel.Click += ButtonCancel_Click;

			_buttonSortAscending = view.FindViewById<RadioButton>(Resource.Id.work_sorting_grouping_ascending);
			_buttonSortAscending.Click += ButtonSortAscending_Click;
			_buttonSortDescending = view.FindViewById<RadioButton>(Resource.Id.work_sorting_grouping_descending);
			_buttonSortDescending.Click += ButtonSortDescending_Click;

			return view;
		}

		/// <summary>
		/// Called when the Fragment is visible to the user.
		/// This is generally tied to Activity.onStart of the containing
		/// Activity's lifecycle.
		/// </summary>
		public override void OnResume()
		{
			// Get current window params for the dialog fragment.
			var windowParams = Dialog.Window.Attributes;

			// On split layouts the dialog is 75% of the display width and centered; for example, a
			// 1600 px display gives a 1200 px dialog. Other layouts use the full width.
			if (Resources.GetBoolean(Resource.Boolean.isSplitLayout))
			{
				var size = new Point();
				Dialog.Window.WindowManager.DefaultDisplay.GetSize(size);

				// The cast truncates, so 75% of a 1001 px display gives 750 px.
				Dialog.Window.SetLayout((int)(size.X * 0.75), WindowManagerLayoutParams.WrapContent);
				Dialog.Window.SetGravity(GravityFlags.Center);
			}
			else
			{
				// Update the width/height, as below.
				windowParams.Width = WindowManagerLayoutParams.MatchParent;
				windowParams.Height = WindowManagerLayoutParams.WrapContent;
				Dialog.Window.Attributes = windowParams;
			}

			// Once calculated, call the base class.
			base.OnResume();
		}

		private void ButtonApply_Click(object sender, EventArgs e)
		{
			// Apply runs the command before dismissing. Cancel only dismisses, and the sort
			// direction chosen with the radio buttons is already in the view model by then.
			SortingGroupingViewModel.ApplySortingGroupingCommand.Execute();
			Dismiss();
		}

		private void ButtonCancel_Click(object sender, EventArgs e)
		{
			Dismiss();
		}

		private void ButtonSortAscending_Click(object sender, EventArgs e)
		{
			// The direction is written to the view model on the click itself, not when Apply is
			// pressed.
			SortingGroupingViewModel.SortAscending = true;
		}

		private void ButtonSortDescending_Click(object sender, EventArgs e)
		{
			SortingGroupingViewModel.SortAscending = false;
		}

		/// <summary>
		/// Releases all resources used by this <see cref="SortingGroupingDialogFragment"/>.
		/// </summary>
		/// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			// The apply and cancel handlers are detached only on an explicit dispose.
			if (disposing)
			{
				_buttonApply.Click -= ButtonApply_Click;
				_buttonCancel.Click -= ButtonCancel_Click;
			}
		}
	}

	/// <summary>
	/// Represents a class that adds spacing between tag items
	/// </summary>
	public class TagItemDecoration : RecyclerView.ItemDecoration
	{
		private readonly int _space;

		/// <summary>
		/// Initializes a new instance of the <see cref="TagItemDecoration"/> class.
		/// </summary>
		/// <param name="space">Space.</param>
		public TagItemDecoration(int space)
		{
			_space = space;
		}

		/// <summary>
		/// Called when this item will be measured.
		/// </summary>
		/// <param name="outRect">Out rect.</param>
		/// <param name="view">View.</param>
		/// <param name="parent">Parent.</param>
		/// <param name="state">State.</param>
		public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
		{
			base.GetItemOffsets(outRect, view, parent, state);

			// Each tag gets space only on its right and bottom; with a space of 16, tags are 16 px
			// apart and the row has 16 px below it.
			outRect.Left = 0;
			outRect.Bottom = _space;
			outRect.Right = _space;
			outRect.Top = 0;
		}
	}
}
