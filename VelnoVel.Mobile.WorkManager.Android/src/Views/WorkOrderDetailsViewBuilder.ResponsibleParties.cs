/*
 * Builds the work-order detail rows for proposal number, originator and the responsible section,
 * trade, staff and investigator. Each static builder creates a labelled description layout through
 * CreateDescriptionLayout, adds fluent bindings from the view model's WorkOrder properties to the
 * layout's Line1 and, where present, Line2, and returns that layout as a single-element View
 * array. Every builder registers its bindings in the same binding set passed in by the caller, so
 * none of them takes effect until that set is applied.
 */
using Android.Content;
using Android.Views;

using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Combiners;

using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.ViewModels;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.Views
{
    public partial class WorkOrderDetailsViewBuilder
    {        
        /// <summary>
        /// Binds only Line1, to the proposal number; Line2 is left as the layout creates it. The
        /// originator row below follows the same one-line pattern.
        /// </summary>
        static View[] CreateProposalNumber(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var layout = CreateDescriptionLayout(context, AppResources.LabelProposalNumber);

            set.Bind(layout)
                .For(p => p.Line1)
                .To(vm => vm.WorkOrder.ProposalNumber);

            // The array always holds exactly one view, the bound layout.
            return new View[] { layout };
        }

        static View[] CreateOriginator(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var layout = CreateDescriptionLayout(context, AppResources.LabelOriginator);

            set.Bind(layout)
                .For(p => p.Line1)
                .To(vm => vm.WorkOrder.OriginatorContactCode);

            return new View[] {layout };
        }

        /// <summary>
        /// Pairs a code on Line1 with its description on Line2. The trade, staff and
        /// investigated-by rows below repeat this two-line pattern with their own WorkOrder
        /// properties.
        /// </summary>
        static View[] CreateResponsibleSection(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var layout = CreateDescriptionLayout(context, AppResources.LabelResponsibleSection);

            set.Bind(layout)
                .For(p => p.Line1)
                .To(vm => vm.WorkOrder.SectionCode);

            // The second binding goes into the same set for the same layout, targeting a different
            // property, so both lines update independently.
            set.Bind(layout)
                .For(p => p.Line2)
                .To(vm => vm.WorkOrder.SectionDescription);

            return new View[] { layout };
        }

        static View[] CreateResponsibleTrade(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var layout = CreateDescriptionLayout(context, AppResources.LabelResponsibleTrade);

            set.Bind(layout)
                .For(p => p.Line1)
                .To(vm => vm.WorkOrder.TradeCode);

            set.Bind(layout)
                .For(p => p.Line2)
                .To(vm => vm.WorkOrder.TradeDescription);

            return new View[] { layout };
        }

        static View[] CreateResponsibleStaff(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var layout = CreateDescriptionLayout(context, AppResources.LabelResponsibleStaff);

            set.Bind(layout)
                .For(p => p.Line1)
                .To(vm => vm.WorkOrder.StaffCode);

            set.Bind(layout)
                .For(p => p.Line2)
                .To(vm => vm.WorkOrder.StaffDescription);

            return new View[] { layout };
        }

        /// <summary>
        /// Line1 shows the investigating user's code and Line2 that user's description.
        /// </summary>
        static View[] CreateInvestigatedBy(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var layout = CreateDescriptionLayout(context, AppResources.LabelInvestigatedBy);

            set.Bind(layout)
                .For(p => p.Line1)
                .To(vm => vm.WorkOrder.InvestigatedByUserCode);

            set.Bind(layout)
                .For(p => p.Line2)
                .To(vm => vm.WorkOrder.InvestigatedByUserDescription);

            return new View[] { layout };
        }
    }
}
