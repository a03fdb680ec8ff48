/*
 * Recycler adapter for a work order's documents with three row kinds: group headers, attachments
 * and other documents. GetItemViewType classifies each DocumentItemViewModel, and
 * InflateViewForHolder maps the resulting constant to a layout. Both methods hand over to the base
 * adapter while the empty view is showing.
 */
using Android.Views;
using MvvmCross.Binding.Extensions;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
    public class WorkOrderDocumentsAdapter : MxpRecyclerAdapter
    {
        /// <summary>
        /// Row-kind ids shared by GetItemViewType and InflateViewForHolder; they must stay
        /// distinct.
        /// </summary>
        public const int AttachmentViewType = 2;

        public const int DocumentViewType = 3;

        public const int GroupViewType = 1;

        public WorkOrderDocumentsAdapter()
        {
        }

        public WorkOrderDocumentsAdapter(MvvmCross.Platforms.Android.Binding.BindingContext.IMvxAndroidBindingContext context) : base(context)
        {
        }

        public override int GetItemViewType(int position)
        {
            if (!IsShowingEmptyView)
            {
                // Items must be DocumentItemViewModel instances, or the cast throws.
                var item = (DocumentItemViewModel)ItemsSource.ElementAt(position);

                // The group check comes first, so Document is read only for non-group items.
                // Anything that is neither a group nor an attachment stays DocumentViewType.
                var viewType = DocumentViewType;
                if (item.IsGroupItem)
                {
                    viewType = GroupViewType;
                }
                else if (item.Document.Classification == DocumentClassification.Attachment)
                {
                    viewType = AttachmentViewType;
                }

                return viewType;
            }

            return base.GetItemViewType(position);
        }

        protected override View InflateViewForHolder(ViewGroup parent, int viewType, MvvmCross.Platforms.Android.Binding.BindingContext.IMvxAndroidBindingContext bindingContext)
        {
            if (!IsShowingEmptyView)
            {
                // Default layout, used for DocumentViewType and for any unrecognised type.
                var resource = Resource.Layout.cell_work_order_detail_document;
                if (viewType == GroupViewType)
                {
                    resource = Resource.Layout.cell_work_order_document_group;
                }
                else if (viewType == AttachmentViewType)
                {
                    resource = Resource.Layout.cell_work_order_detail_attachment;
                }

                return bindingContext.BindingInflate(resource, parent, false);
            }

            return base.InflateViewForHolder(parent, viewType, bindingContext);
        }
    }
}
