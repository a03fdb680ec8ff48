/*
 * Builds the rows of a work-order details screen. Each static factory creates one row through the
 * lookup or description layout helper, records its bindings on the shared MvvmCross fluent binding
 * set, and returns the row in a one-element View array. Lookup rows also bind a command that runs
 * when the row is used, while description rows bind only text. The bindings are only recorded here
 * and take effect once the caller applies the set, so the factories must run before that.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;
using MvvmCross.Binding.BindingContext;

namespace VelnoVel.Mobile.WorkManager.Views
{
    public partial class WorkOrderDetailsViewBuilder
	{ 
		/// <summary>
		/// The spares row shows a count with label text and binds ViewSparesCommand. The
		/// accessibility id gives the row a stable name for automation.
		/// </summary>
		static View[] CreateSpares(Context context, MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, ViewModels.DetailsViewModel> set)
        {
            var layout = CreateLookupLayout(context, AppResources.LabelSpares, Resource.Drawable.ic_spares)
                .WithAccessibilityId("LookupSpares");
            // The text is composed inside the binding expression. With SparesCount of 3 it becomes
            // "3", two spaces, then the localized LabelSpares text, and it updates when the count
            // changes.
            _ = set.Bind(layout).For(p => p.Line1).To("Format('{0}  {1}', WorkOrder.SparesCount, ResourceLookup('LabelSpares'))");
            _ = set.Bind(layout).For(p => p.Command).To(vm => vm.ViewSparesCommand);
            // Every factory in this file returns a View array, even for a single row.
            return new View[] { layout };
		}

        static View[] CreateWorkOrderAssetGeoLocation(Context context, MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, ViewModels.DetailsViewModel> set)
        {
            // This passes the same map icon as the work location entry in
            // CreateWorkOrderGeoLocation.
            var layout = CreateLookupLayout(context, AppResources.LabelWorkOrderAssetLocation, Resource.Drawable.ic_baseline_map_24)
                .WithAccessibilityId("LookupWorkOrderAssetLocation");
            _ = set.Bind(layout).For(p => p.Command).To(vm => vm.ViewWorkOrderAssetGeoLocationCommand);
            // Visibility follows CanAddAndEditSparesPhase2 through the "Visibility" converter, not
            // a location flag. This row therefore shows and hides together with the work location
            // row.
            _ = set.Bind(layout).For("Visibility").To(vm => vm.CanAddAndEditSparesPhase2).WithConversion("Visibility");
            return new View[] { layout };
		}

        static View[] CreateWorkOrderGeoLocation(Context context, MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, ViewModels.DetailsViewModel> set)
        {
            var layout = CreateLookupLayout(context, AppResources.LabelWorkOrderLocation, Resource.Drawable.ic_baseline_map_24)
                .WithAccessibilityId("LookupWorkOrderLocation");
            _ = set.Bind(layout).For(p => p.Command).To(vm => vm.ViewWorkOrderGeoLocationCommand);
            // This row uses the same flag as the asset location row, so changing the condition on
            // only one of them stops the two rows from toggling together.
            _ = set.Bind(layout).For("Visibility").To(vm => vm.CanAddAndEditSparesPhase2).WithConversion("Visibility");
            return new View[] { layout };
		}

        static View[] CreateWorkRequired(Context context, MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, ViewModels.DetailsViewModel> set)
        {
            var layout = CreateDescriptionLayout(context, AppResources.LabelWorkRequired);
            _ = set.Bind(layout).For(p => p.Line1).To(vm => vm.WorkOrder.WorkRequired);
            return new View[] { layout };
        }

        static View[] CreateStartOnDate(Context context, MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, ViewModels.DetailsViewModel> set)
        {
            var layout = CreateDescriptionLayout(context, AppResources.LabelStartOn);
            // The converter is looked up by its name, so "DateTimeFormat" must match a registered
            // converter for the date to be formatted.
            _ = set.Bind(layout).For(p => p.Line1).To(vm => vm.WorkOrder.StartOnDate).WithConversion("DateTimeFormat");
            return new View[] { layout };
		}

        static View[] CreateIsScheduled(Context context, MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, ViewModels.DetailsViewModel> set)
        {
            var layout = CreateDescriptionLayout(context, AppResources.LabelIsScheduled);
            // "BoolToText" turns the flag into display text. The permit and investigated
            // entries depend on the same converter name.
            _ = set.Bind(layout).For(p => p.Line1).To(vm => vm.WorkOrder.IsScheduled).WithConversion("BoolToText");
            return new View[] { layout };
        }

        static View[] CreatePermitRequired(Context context, MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, ViewModels.DetailsViewModel> set)
        {
            var layout = CreateDescriptionLayout(context, AppResources.LabelPermitRequired);
            // The permit flag is shown through the same "BoolToText" converter as the scheduled
            // and investigated rows.
            _ = set.Bind(layout).For(p => p.Line1).To(vm => vm.WorkOrder.IsPermitRequired).WithConversion("BoolToText");
            return new View[] { layout };
        }

        static View[] CreateInvestigated(Context context, MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, ViewModels.DetailsViewModel> set)
        {
            var layout = CreateDescriptionLayout(context, AppResources.LabelInvestigated);
            _ = set.Bind(layout).For(p => p.Line1).To(vm => vm.WorkOrder.Investigated).WithConversion("BoolToText");
            return new View[] { layout };
        }
    }
}
