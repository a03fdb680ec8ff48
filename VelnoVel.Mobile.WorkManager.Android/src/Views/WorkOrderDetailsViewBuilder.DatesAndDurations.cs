/*
 * Builds the approval, date, interval, duration, downtime, permit and progress rows of the work
 * order details screen. Each method asks CreateDescriptionLayout for a layout captioned with a
 * localized label. It then registers a binding from that layout's Line1 to one property of the
 * view model's WorkOrder on the caller's fluent binding set, and returns the layout in a
 * one-element array. The bindings are only recorded in the set and take effect once its owner
 * applies it. The methods share no state and can be called in any order.
 */
using Android.Content;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
    public partial class WorkOrderDetailsViewBuilder
    {
        #region Private methods

        /// <summary>
        /// Approval row: the bound Approved flag goes through the converter registered as
        /// "BoolToText", so the row shows text rather than the raw boolean.
        /// </summary>
        private static View[] CreateApproved(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var layout = CreateDescriptionLayout(context, AppResources.LabelApproved);
            set.Bind(layout).For(p => p.Line1).To(vm => vm.WorkOrder.Approved).WithConversion("BoolToText");
            return new View[] { layout };
        }

        /// <summary>
        /// The received-on date goes through the converter registered as "DateTimeFormat", so Line1
        /// shows formatted text rather than the raw value; CreateRequiredByDate does the same for
        /// RequiredBy.
        /// </summary>
        private static View[] CreateReceivedOnDate(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var layout = CreateDescriptionLayout(context, AppResources.LabelReceivedOnDate);
            set.Bind(layout).For(p => p.Line1).To(vm => vm.WorkOrder.ReceivedOn).WithConversion("DateTimeFormat");
            return new View[] { layout };
        }

        private static View[] CreateRequiredByDate(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var layout = CreateDescriptionLayout(context, AppResources.LabelRequiredByDate);
            set.Bind(layout).For(p => p.Line1).To(vm => vm.WorkOrder.RequiredBy).WithConversion("DateTimeFormat");
            return new View[] { layout };
        }

        /// <summary>
        /// The interval and every row below bind with no named converter, so the value reaches
        /// Line1 without any formatting added here.
        /// </summary>
        private static View[] CreateInterval(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var layout = CreateDescriptionLayout(context, AppResources.LabelInterval);
            set.Bind(layout).For(p => p.Line1).To(vm => vm.WorkOrder.IntervalCode);
            return new View[] { layout };
        }

        /// <summary>
        /// DurationInDays is counted in days, while the two estimates below are counted in minutes;
        /// nothing in these methods converts between the two units.
        /// </summary>
        private static View[] CreateDurationInDays(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var layout = CreateDescriptionLayout(context, AppResources.LabelDurationInDays);
            set.Bind(layout).For(p => p.Line1).To(vm => vm.WorkOrder.DurationInDays);
            return new View[] { layout };
        }

        /// <summary>
        /// Estimated duration and estimated downtime both bind the WorkOrder minute counts
        /// directly, so these rows show minutes with no unit text or conversion to hours added
        /// here.
        /// </summary>
        private static View[] CreateEstimatedDuration(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var layout = CreateDescriptionLayout(context, AppResources.LabelEstimatedDuration);
            set.Bind(layout).For(p => p.Line1).To(vm => vm.WorkOrder.EstimatedDurationInMinutes);
            return new View[] { layout };
        }

        private static View[] CreateEstimatedDowntime(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var layout = CreateDescriptionLayout(context, AppResources.LabelEstimatedDowntime);
            set.Bind(layout).For(p => p.Line1).To(vm => vm.WorkOrder.EstimatedDowntimeInMinutes);
            return new View[] { layout };
        }

        private static View[] CreatePermitNumber(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var layout = CreateDescriptionLayout(context, AppResources.LabelPermitNumber);
            set.Bind(layout).For(p => p.Line1).To(vm => vm.WorkOrder.PermitNumber);
            return new View[] { layout };
        }

        /// <summary>
        /// Progress is bound unconverted, so this method adds no percent sign or rounding to the
        /// value shown in Line1.
        /// </summary>
        private static View[] CreateProgressPercentage(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var layout = CreateDescriptionLayout(context, AppResources.LabelProgressPercentage);
            set.Bind(layout).For(p => p.Line1).To(vm => vm.WorkOrder.ProgressPercentage);
            return new View[] { layout };
        }

        #endregion
    }
}
