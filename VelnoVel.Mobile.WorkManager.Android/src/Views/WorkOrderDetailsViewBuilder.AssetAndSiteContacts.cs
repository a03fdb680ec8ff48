/*
 * Builds the Android rows for a work order's asset, completion date and two site contacts, and
 * binds each row to the details view model through one shared MvvmCross fluent binding set. Each
 * factory creates a layout, adds bindings to the set for its text lines, tap command and sometimes
 * visibility, and returns the view. The bindings take effect only when the caller applies the set.
 * The two asset rows are alternatives: both bind visibility to the same lookup result, each with a
 * different converter parameter.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;
using ACoreResource = VelnoVel.Mobile.Core.Resource;

namespace VelnoVel.Mobile.WorkManager.Views
{
    public partial class WorkOrderDetailsViewBuilder
    {
        private static View CreateAssetDefault(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            // Matched-asset row: the bracketed code goes on the first line and the description on
            // the second.
            var view = CreateLookupLayout(context, AppResources.LabelAsset, Resource.Drawable.info).WithAccessibilityId("LookupAsset");

            set.Bind(view)
                .For(p => p.Line1)
                .To(vm => vm.Asset.CodeWithSquareBrackets);

            set.Bind(view)
                .For(p => p.Line2)
                .To(vm => vm.Asset.Description);

            set.Bind(view)
                .For(p => p.Command)
                .To(vm => vm.ViewAssetLookupResultCommand);

            // The converter parameter is the enum name as a string. CreateAssetFreeText passes
            // FreeText instead, so the two asset rows differ only in this value when their
            // visibility is derived.
            set.Bind(view)
                .For(p => p.Visibility)
                .To(vm => vm.AssetLookupResult)
                .WithConversion("AssetLookupResultToVisibility", AssetLookupResult.SearchMatch.ToString());

            return view;
        }

        private static View CreateAssetFreeText(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            // Unlike the matched row, this one gets no accessibility id and no second line.
            var view = CreateLookupLayout(context, AppResources.LabelAsset, Resource.Drawable.info);

            set.Bind(view)
                .For(p => p.Line1)
                .To(vm => vm.Asset.FreeText);

            set.Bind(view)
                .For(p => p.Command)
                .To(vm => vm.ViewAssetLookupResultCommand);

            set.Bind(view)
                .For(p => p.Visibility)
                .To(vm => vm.AssetLookupResult)
                .WithConversion("AssetLookupResultToVisibility", AssetLookupResult.FreeText.ToString());

            return view;
        }

        private static View[] CreateCompletedBy(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var view = CreateDescriptionLayout(context, AppResources.LabelCompleteBy);

            // CompleteBy goes through the DateTimeFormat converter with no parameter, so the
            // converter's default format applies.
            set.Bind(view)
                .For(p => p.Line1)
                .To(vm => vm.WorkOrder.CompleteBy)
                .WithConversion("DateTimeFormat", null);

            // The single row is wrapped in an array, the same shape the contact factories return.
            return new View[] { view };
        }

        private static View[] CreateSiteContact1(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var view = CreateLookupLayout(context, AppResources.Contacts1, Resource.Drawable.info).WithAccessibilityId("LookupSiteContact1");

            // The contact text passes through the EmptyStringNotDefined converter before display.
            set.Bind(view)
                .For(p => p.Line1)
                .To(vm => vm.WorkOrder.SiteContact1)
                .WithConversion("EmptyStringNotDefined", null);

            set.Bind(view)
                .For(p => p.Command)
                .To(vm => vm.ViewContact1DetailsCommand);

            return new View[] { view };
        }

        private static View[] CreateSiteContact2(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var view = CreateLookupLayout(context, AppResources.Contacts2, Resource.Drawable.info).WithAccessibilityId("LookupSiteContact2");

            set.Bind(view)
                .For(p => p.Line1)
                .To(vm => vm.WorkOrder.SiteContact2)
                .WithConversion("EmptyStringNotDefined", null);

            set.Bind(view)
                .For(p => p.Command)
                .To(vm => vm.ViewContact2DetailsCommand);

            return new View[] { view };
        }

        /// <summary>
        /// Creates a labelled text row with no tap command, used for the completion date.
        /// </summary>
        private static MxpDescriptionLayout CreateDescriptionLayout(Context context, string label)
        {
            var view = new MxpDescriptionLayout(context)
            {
                Label = label
            };
            // The PaddingLarge1 dimension is converted to pixels and applied only to the left and
            // top edges; the right and bottom margins stay zero.
            int margin = ViewExtensions.DpToPixels(context, ACoreResource.Dimension.PaddingLarge1);
            var layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            layoutParams.SetMargins(margin, margin, 0, 0);
            view.LayoutParameters = layoutParams;
            return view;
        }
    }
}
