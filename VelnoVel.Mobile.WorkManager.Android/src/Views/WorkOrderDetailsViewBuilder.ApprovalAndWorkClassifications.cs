/*
 * Builds the read-only detail rows for a work order's investigation date, approval, event and two
 * work classifications. Each method creates one description layout captioned with a localized
 * label through CreateDescriptionLayout. It then adds bindings from the layout's Line1 and, where
 * there is a description, Line2 to WorkOrder properties on the caller's shared fluent binding set.
 * Finally it returns the layout as a one-element array. MvvmCross fluent bindings take effect only
 * when the set is applied, so these methods must run before the caller applies it.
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
        /// <summary>
        /// Binds only Line1, so Line2 stays unbound; the "DateTimeFormat" converter turns
        /// InvestigatedOn into display text, with a null converter parameter.
        /// </summary>
        private static View[] CreateInvestigatedOn(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var retVal = CreateDescriptionLayout(context, AppResources.LabelInvestigatedOn);
            set.Bind(retVal).For(p => p.Line1).To(vm => vm.WorkOrder.InvestigatedOn).WithConversion("DateTimeFormat", null);
            return new View[] { retVal };
        }

        /// <summary>
        /// Shows the approver as code on Line1 and description on Line2, the same
        /// code-over-description layout used by the event and classification rows.
        /// </summary>
        private static View[] CreateApprovedBy(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var retVal = CreateDescriptionLayout(context, AppResources.LabelApprovedBy);
            set.Bind(retVal).For(p => p.Line1).To(vm => vm.WorkOrder.ApprovedByUserCode);
            set.Bind(retVal).For(p => p.Line2).To(vm => vm.WorkOrder.ApprovedByUserDescription);
            return new View[] { retVal };
        }

        /// <summary>
        /// Works like CreateInvestigatedOn, but formats ApprovedOn through the same
        /// "DateTimeFormat" converter.
        /// </summary>
        private static View[] CreateApprovedOn(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var retVal = CreateDescriptionLayout(context, AppResources.LabelApprovedOn);
            set.Bind(retVal).For(p => p.Line1).To(vm => vm.WorkOrder.ApprovedOn).WithConversion("DateTimeFormat", null);
            return new View[] { retVal };
        }

        private static View[] CreateEvent(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var retVal = CreateDescriptionLayout(context, AppResources.LabelEvent);
            set.Bind(retVal).For(p => p.Line1).To(vm => vm.WorkOrder.EventCode);
            set.Bind(retVal).For(p => p.Line2).To(vm => vm.WorkOrder.EventDescription);
            return new View[] { retVal };
        }

        /// <summary>
        /// The two work classification rows differ only in the label and in which numbered
        /// WorkOrder properties they read.
        /// </summary>
        private static View[] CreateWorkClassification1(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var retVal = CreateDescriptionLayout(context, AppResources.LabelWorkClassification1);
            set.Bind(retVal).For(p => p.Line1).To(vm => vm.WorkOrder.WorkClassification1ValueCode);
            set.Bind(retVal).For(p => p.Line2).To(vm => vm.WorkOrder.WorkClassification1ValueDescription);
            return new View[] { retVal };
        }

        private static View[] CreateWorkClassification2(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var retVal = CreateDescriptionLayout(context, AppResources.LabelWorkClassification2);
            set.Bind(retVal).For(p => p.Line1).To(vm => vm.WorkOrder.WorkClassification2ValueCode);
            set.Bind(retVal).For(p => p.Line2).To(vm => vm.WorkOrder.WorkClassification2ValueDescription);
            return new View[] { retVal };
        }
    }
}
