/*
 * Builds the rows of the work order details screen that show planning and scheduling, length, cost
 * centre, status and motion type. Each method asks CreateDescriptionLayout for a row captioned
 * with a localized label, binds that row's Line1 and, for coded values, also its Line2 to
 * properties of the view model's WorkOrder, then returns the row in a one-element array. The
 * bindings are only added to the fluent binding set passed in, so they take effect once the caller
 * applies that set. The methods keep no state of their own.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Converters;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
    public partial class WorkOrderDetailsViewBuilder
    {
        /// <summary>
        /// The event code goes on the first line and its description on the second, both read from
        /// the same WorkOrder through the shared set.
        /// </summary>
        private static Android.Views.View[] CreatePlanningAndSchedulingEvent(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var planningAndSchedulingEvent = CreateDescriptionLayout(context, AppResources.LabelPSEvent);
            set.Bind(planningAndSchedulingEvent)
                .For(v => v.Line1)
                .To(vm => vm.WorkOrder.EventWorkOrdersEventCode);
            set.Bind(planningAndSchedulingEvent)
                .For(v => v.Line2)
                .To(vm => vm.WorkOrder.EventWorkOrdersEventDescription);

            return new View[] { planningAndSchedulingEvent };
        }

        /// <summary>
        /// Only Line1 is bound here, so the row's second line stays as the layout created it.
        /// </summary>
        private static Android.Views.View[] CreateLength(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var length = CreateDescriptionLayout(context, AppResources.LabelLength);
            set.Bind(length)
                .For(v => v.Line1)
                .To(vm => vm.WorkOrder.GeographicDataLength);

            return new View[] { length };
        }

        /// <summary>
        /// The cost centre code goes on the first line and its description on the second, the same
        /// pattern as the event and work order status rows.
        /// </summary>
        private static Android.Views.View[] CreateCostCentre(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var costCentre = CreateDescriptionLayout(context, AppResources.LabelCostCentre);
            set.Bind(costCentre)
                .For(v => v.Line1)
                .To(vm => vm.WorkOrder.CostCentreCode);
            set.Bind(costCentre)
                .For(v => v.Line2)
                .To(vm => vm.WorkOrder.CostCentreDescription);

            return new View[] { costCentre };
        }

        /// <summary>
        /// A single-line row that binds only the planning and scheduling status value.
        /// </summary>
        private static Android.Views.View[] CreatePlanningAndSchedulingStatus(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var planningAndSchedulingStatus = CreateDescriptionLayout(context, AppResources.LabelPSStatus);
            set.Bind(planningAndSchedulingStatus)
                .For(v => v.Line1)
                .To(vm => vm.WorkOrder.PlanningAndSchedulingStatus);

            return new View[] { planningAndSchedulingStatus };
        }

        /// <summary>
        /// Uses the general status label, with the status code and its description bound to the two
        /// lines.
        /// </summary>
        private static Android.Views.View[] CreateWorkOrderStatus(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var workOrderStatus = CreateDescriptionLayout(context, AppResources.LabelStatus);
            set.Bind(workOrderStatus)
                .For(v => v.Line1)
                .To(vm => vm.WorkOrder.WorkOrderStatusCode);
            set.Bind(workOrderStatus)
                .For(v => v.Line2)
                .To(vm => vm.WorkOrder.WorkOrderStatusDescription);

            return new View[] { workOrderStatus };
        }

        private static Android.Views.View[] CreatePlanningAndSchedulingTimesScheduled(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            // As in the other single-value rows, only Line1 is bound, and the count path is bound
            // without a converter.
            var planningAndScheduling = CreateDescriptionLayout(context, AppResources.LabelTimesScheduled);

            set.Bind(planningAndScheduling)
                .For(v => v.Line1)
                .To(vm => vm.WorkOrder.NumberOfTimesScheduled);

            return new View[] { planningAndScheduling };
        }

        private static Android.Views.View[] CreateMotionType(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            // Binds the motion type's description rather than a code, and only to Line1.
            var motionType = CreateDescriptionLayout(context, AppResources.LabelMotionType);

            set.Bind(motionType)
                .For(v => v.Line1)
                .To(vm => vm.WorkOrder.MotionTypeDescription);

            return new View[] { motionType };
        }
    }
}
