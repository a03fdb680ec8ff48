/*
 * Chooses a row layout for each task in a bound list by mapping every TaskItemViewModel to one of
 * five view type constants. InflateViewForHolder then turns that type into a layout resource. When
 * the adapter shows its empty view, both steps defer to the base class.
 */
using Android.Views;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
    public class TasksAdapter : MxpRecyclerAdapter
    {
        /// <summary>
        /// These values are returned by GetItemViewType and read back by InflateResourceForTask, so
        /// the two must stay in step.
        /// </summary>
        public const int MasterTaskType = 0;
        public const int SubTaskType = 1;
        public const int FollowupType = 2;
        public const int GroupType = 3;
        public const int AssetGroupType = 4;

        public TasksAdapter()
        {
        }

        public TasksAdapter(IMvxAndroidBindingContext context) : base(context)
        {
        }

        /// <summary>
        /// Checks run in order: asset group, then group, then task type. A sub task whose state is
        /// a group therefore gets GroupType (3) and the group layout.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (!IsShowingEmptyView)
            {
                var item = (TaskItemViewModel) ItemsSource.ElementAt(position);

                // A row with an asset but no work task is an asset group header.
                if (item.WorkTask == null && item.TaskAsset != null)
                {
                    return AssetGroupType;
                }

                if (item.WorkTaskState.IsGroup)
                {
                    return GroupType;
                }

                // Only SubTask and FollowupTask have their own types; every other task type falls
                // through to MasterTaskType (0).
                switch (item.WorkTask.TaskType)
                {
                    case TaskType.SubTask:
                        return SubTaskType;
                    case TaskType.FollowupTask:
                        return FollowupType;
                }

                return MasterTaskType;
            }

            return base.GetItemViewType(position);
        }

        protected override View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {
            if (!IsShowingEmptyView)
            {
                return bindingContext.BindingInflate(InflateResourceForTask(viewType), parent, false);
            }

            return base.InflateViewForHolder(parent, viewType, bindingContext);
        }

        /// <summary>
        /// Maps a view type to its layout. MasterTaskType and any unknown value use
        /// tasks_item_default; for example, FollowupType (2) gives tasks_item_followup.
        /// </summary>
        private int InflateResourceForTask(int viewType)
        {
            switch (viewType)
            {
                case SubTaskType:
                    return Resource.Layout.tasks_item_subtask;
                case FollowupType:
                    return Resource.Layout.tasks_item_followup;
                case GroupType:
                    return Resource.Layout.tasks_item_group;
                case AssetGroupType:
                    return Resource.Layout.tasks_item_asset_group;
            }

            return Resource.Layout.tasks_item_default;
        }
    }
}
