/*
 * Builds four rows of the work order details screen: general ledger, importance, requester and
 * site location. Each builder creates one control, registers its bindings on the shared fluent
 * binding set it is given, and returns the control in a one-element View array. Nothing is bound
 * until the caller applies that set. The two description rows show their visibility through a
 * "Visibility" conversion of their code. The two lookup rows share CreateLookupLayout for their
 * label, margins and optional icon, and each binds a tap command.
 */
using Android.Content;
using Android.Views;
using AndroidX.Core.Content;
using MvvmCross.Binding.BindingContext;
using VelnoVel.Mobile.Core.Controls;
using static VelnoVel.Mobile.Core.Resource;
using VelnoVel.Mobile.WorkManager.ViewModels;
using ViewExtensions = VelnoVel.Mobile.WorkManager.Views.ViewExtensions;

namespace VelnoVel.Mobile.WorkManager.Views
{
    public partial class WorkOrderDetailsViewBuilder
    {
        private static View[] CreateGeneralLedger(
            Context context,
            MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel>
                set)
        {
            var controlGeneralLedger = CreateDescriptionLayout(context, Resources.AppResources.LabelGeneralLedger);

            set.Bind(controlGeneralLedger)
                .For(p => p.Line1)
                .To(vm => vm.WorkOrder.GeneralLedgerCode);

            set.Bind(controlGeneralLedger)
                .For(p => p.Line2)
                .To(vm => vm.WorkOrder.GeneralLedgerDescription);

            // Visibility is driven only by GeneralLedgerCode through the "Visibility" converter,
            // so the description alone never decides whether the row is shown.
            set.Bind(controlGeneralLedger)
                .For("Visibility")
                .To(vm => vm.WorkOrder.GeneralLedgerCode)
                .WithConversion("Visibility");

            return new View[] {controlGeneralLedger};
        }

        private static View[] CreateImportance(
            Context context,
            MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel>
                set)
        {
            var controlImportance = CreateDescriptionLayout(context, Resources.AppResources.LabelImportanceCode);

            set.Bind(controlImportance)
                .For(p => p.Line1)
                .To(vm => vm.WorkOrder.ImportanceCode);

            set.Bind(controlImportance)
                .For(p => p.Line2)
                .To(vm => vm.WorkOrder.ImportanceDescription);
            
            // As with the ledger row, only ImportanceCode feeds the visibility conversion, not
            // ImportanceDescription.
            set.Bind(controlImportance)
                .For("Visibility")
                .To(vm => vm.WorkOrder.ImportanceCode)
                .WithConversion("Visibility");

            return new View[] { controlImportance };
        }

        /// <summary>
        /// Gives each lookup a full-width, wrap-content layout with equal top and left margins. The
        /// icon is set only when a drawable resource id is supplied.
        /// </summary>
        private static MxpLookupLayout CreateLookupLayout(Context context, string label, int? imageResId = null)
        {
            var controlLookup = new MxpLookupLayout(context)
            {
                Label = label,
            };

            // Dimension.PaddingLarge1 is converted from dp to pixels so the spacing scales with
            // screen density. The same value serves as both the top and left margin, and the right
            // and bottom margins stay zero.
            var marginTopLeft = ViewExtensions.DpToPixels(context, Dimension.PaddingLarge1);

            var controlLookupParams = new Android.Widget.LinearLayout.LayoutParams(
                Android.Widget.LinearLayout.LayoutParams.MatchParent,
                Android.Widget.LinearLayout.LayoutParams.WrapContent);

            controlLookupParams.SetMargins(marginTopLeft, marginTopLeft, 0, 0);

            controlLookup.LayoutParameters = controlLookupParams;

            // With the default null, no drawable is loaded and Image keeps whatever the control
            // starts with.
            if (imageResId != null)
            {
                controlLookup.Image = ContextCompat.GetDrawable(context, imageResId.Value);
            }

            return controlLookup;
        }

        private static View[] CreateRequester(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var controlLookup = CreateLookupLayout(context, Resources.AppResources.LabelRequester, Resource.Drawable.work_manager_icon_requester)
                .WithAccessibilityId("LookupRequester");

            // Only the requester passes through the "EmptyStringNotDefined" conversion, so empty
            // values are handled by that converter rather than shown raw.
            set.Bind(controlLookup)
                .For(p => p.Line1)
                .To(vm => vm.WorkOrder.Requester)
                .WithConversion("EmptyStringNotDefined");

            // Tapping the requester row runs ViewContactDetailsCommand on the view model.
            set.Bind(controlLookup)
                .For(p => p.Command)
                .To(vm => vm.ViewContactDetailsCommand);

            return new View[] { controlLookup };
        }

        private static View[] CreateSiteLocation(Context context,
            MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var controlLookup = CreateLookupLayout(context, Resources.AppResources.LabelSiteLocation, Resource.Drawable.work_manager_icon_site)
                .WithAccessibilityId("LookupSiteLocation");

            // The line order is reversed from the description rows: here the site description is
            // Line1 and the code is Line2.
            set.Bind(controlLookup)
                .For(p => p.Line2)
                .To(vm => vm.WorkOrder.SiteCode);

            set.Bind(controlLookup)
                .For(p => p.Line1)
                .To(vm => vm.WorkOrder.SiteDescription);

            // Tapping the site row runs ShowMapCommand.
            set.Bind(controlLookup)
                .For(p => p.Command)
                .To(vm => vm.ShowMapCommand);

            return new View[] { controlLookup };
        }
    }
}
