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
            var xp = CreateDescriptionLayout(context, AppResources.LabelApproved);
            set.Bind(xp).For(p => p.Line1).To(vm => vm.WorkOrder.Approved).WithConversion("BoolToText");
            return new View[] { xp };
        }

        /// <summary>
        /// Received and required-by rows both use the "DateTimeFormat" converter, so the two dates
        /// appear in the same format.
        /// </summary>
        private static View[] CreateReceivedOnDate(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var xp = CreateDescriptionLayout(context, AppResources.LabelReceivedOnDate);
            set.Bind(xp).For(p => p.Line1).To(vm => vm.WorkOrder.ReceivedOn).WithConversion("DateTimeFormat");
            return new View[] { xp };
        }

        private static View[] CreateRequiredByDate(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var xp = CreateDescriptionLayout(context, AppResources.LabelRequiredByDate);
            set.Bind(xp).For(p => p.Line1).To(vm => vm.WorkOrder.RequiredBy).WithConversion("DateTimeFormat");
            return new View[] { xp };
        }

        /// <summary>
        /// The remaining rows bind with no converter, so Line1 gets the bound value as it stands
        /// and no unit text is added.
        /// </summary>
        private static View[] CreateInterval(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var xp = CreateDescriptionLayout(context, AppResources.LabelInterval);
            set.Bind(xp).For(p => p.Line1).To(vm => vm.WorkOrder.IntervalCode);
            return new View[] { xp };
        }

        private static View[] CreateDurationInDays(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var xp = CreateDescriptionLayout(context, AppResources.LabelDurationInDays);
            set.Bind(xp).For(p => p.Line1).To(vm => vm.WorkOrder.DurationInDays);
            return new View[] { xp };
        }

        /// <summary>
        /// The label reads as a duration, but the bound value is EstimatedDurationInMinutes; any
        /// change to units must happen in the view model or a converter.
        /// </summary>
        private static View[] CreateEstimatedDuration(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var xp = CreateDescriptionLayout(context, AppResources.LabelEstimatedDuration);
            set.Bind(xp).For(p => p.Line1).To(vm => vm.WorkOrder.EstimatedDurationInMinutes);
            return new View[] { xp };
        }

        /// <summary>
        /// Same as the estimated duration row: the value is in minutes.
        /// </summary>
        private static View[] CreateEstimatedDowntime(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var xp = CreateDescriptionLayout(context, AppResources.LabelEstimatedDowntime);
            set.Bind(xp).For(p => p.Line1).To(vm => vm.WorkOrder.EstimatedDowntimeInMinutes);
            return new View[] { xp };
        }

        private static View[] CreatePermitNumber(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var xp = CreateDescriptionLayout(context, AppResources.LabelPermitNumber);
            set.Bind(xp).For(p => p.Line1).To(vm => vm.WorkOrder.PermitNumber);
            return new View[] { xp };
        }

        private static View[] CreateProgressPercentage(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var xp = CreateDescriptionLayout(context, AppResources.LabelProgressPercentage);
            set.Bind(xp).For(p => p.Line1).To(vm => vm.WorkOrder.ProgressPercentage);
            return new View[] { xp };
        }

        #endregion
    }
}
