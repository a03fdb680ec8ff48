/*
 * Shows a work order's labour entries in a bound recycler list and offers an add action in the
 * options menu. OnCreate turns the options menu on and OnCreateOptionsMenu inflates the add item.
 * OnPrepareOptionsMenu shows that item only when the view model's state rules allow adding labour,
 * and tapping it runs AddLabourCommand. On tablets the list becomes a two-column grid, and the
 * nested lookup sizes its cells by reading the same adapter instance given to the recycler view.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Binding.Extensions;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
    [Register("velnovel.mobile.workmanager.views.WorkOrderLabourFragment")]
    public class WorkOrderLabourFragment : MxpFragment
    {
        public WorkOrderLabourFragment()
	    {
	    }

        public WorkOrderLabourFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
	    {
	    }

        public override string ViewModelTag => "WorkOrder_LabourTab";

        /// <summary>
        /// Null when the bound ViewModel doesn't implement IWorkOrderLabourViewModel, which
        /// OnPrepareOptionsMenu checks before reading the state rules.
        /// </summary>
        protected IWorkOrderLabourViewModel WorkOrderLabourViewModel => ViewModel as IWorkOrderLabourViewModel;

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            this.SetHomeAsUpIndicator(null);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            inflater.Inflate(Resource.Menu.add, menu);
            menu.TranslateItem(Resource.Id.action_add, AppResources.ButtonAdd);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = BindingInflate(Resource.Layout.recycler_view, inflater, container, false);

            var recyclerView = view.FindViewById<MxpRecyclerView>(Resource.Id.recyclerview);

            var adapter = new WorkTaskLabourAdapter((MvvmCross.Platforms.Android.Binding.BindingContext.IMvxAndroidBindingContext)BindingContext);
            recyclerView.Adapter = adapter;

            // Only tablets get a grid here; on other devices the recycler view keeps whatever
            // layout manager it already has.
            if (Resources.GetBoolean(Resource.Boolean.is_tablet))
            {
                var layoutManager = new GridLayoutManager(Context, 2);
                layoutManager.SetSpanSizeLookup(new LabourSpanSizeLookup(adapter));
                recyclerView.SetLayoutManager(layoutManager);
            }
            return view;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.action_add)
            {
                WorkOrderLabourViewModel.AddLabourCommand.Execute();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            base.OnPrepareOptionsMenu(menu);

            // With no view model the menu is left as inflated, so the add item keeps its default
            // visibility.
            if (WorkOrderLabourViewModel == null)
            {
                return;
            }

            var addOptionEnabled = WorkOrderLabourViewModel.StateRules.CanAddLabour;

            menu.SetItemVisible(Resource.Id.action_add, addOptionEnabled);
            // Filter is hidden on this tab every time the menu is prepared, whatever the state
            // rules say.
            menu.SetItemVisible(Resource.Id.action_filter, false);
        }

        /// <summary>
        /// Gives each cell a span out of the grid's two columns. An empty list or a view type 2 row
        /// takes the full width (2). Every other row takes 1, so two such rows share a line;
        /// positions 0 and 1 of type 0, for example, sit side by side.
        /// </summary>
        private class LabourSpanSizeLookup : GridLayoutManager.SpanSizeLookup
		{
			public LabourSpanSizeLookup(WorkTaskLabourAdapter adapter)
			{
				Adapter = adapter;
			}

			private WorkTaskLabourAdapter Adapter { get; }

			public override int GetSpanSize(int position)
			{
				var spanSize = 1;
				// The empty check comes first, so with no items every position the adapter reports
				// spans both columns regardless of its view type.
				if (Adapter.ItemsSource.Count() == 0)
				{
					spanSize = 2;
				}
				else if (Adapter.GetItemViewType(position) == 2)
				{
					spanSize = 2;
				}

				return spanSize;
			}
		}
    }
}
