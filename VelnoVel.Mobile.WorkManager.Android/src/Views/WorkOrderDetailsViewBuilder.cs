/*
 * Builds the work order details screen from a user interface profile. Build walks the profile's
 * elements in Sequence order and tests each element's Id against a fixed table of identifiers. On
 * a match it calls a factory that returns one or more views, whose bindings to DetailsViewModel
 * are registered on the shared binding set passed down. The created views are collected in a list
 * and appended to the container only after the loop, so screen order follows Sequence. The asset
 * field produces four alternative layouts, each shown or hidden by binding its Visibility to
 * AssetLookupResult through a converter given a different parameter.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Profiles;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;
using Xamarin.Essentials;
using static Android.Views.View;

namespace VelnoVel.Mobile.WorkManager.Views
{
    public partial class WorkOrderDetailsViewBuilder
    {
        /// <summary>
        /// Calls createElement and keeps its views only when element.Id equals id. Otherwise the
        /// factory is never invoked, so no views are created and no bindings are registered for
        /// that identifier.
        /// </summary>
        private void CreateControl(List<View> views, Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set, IUserInterfaceElement element, string id,
            CreateControlDelegate createElement)
        {
            // String == is an ordinal, case-sensitive comparison, so an Id such as
            // "workorder_site" matches no factory and yields no view.
            if (element.Id == id)
            {
                // A factory may return several views. CreateAsset, for example, returns four, and
                // all of them are appended in array order.
                views.AddRange(createElement(context, set));
            }
        }

        /// <summary>
        /// Fills the given container and returns that same instance. New views go after any
        /// children the container already has.
        /// </summary>
        public LinearLayout Build(LinearLayout container, Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set, IUserInterfaceProfile profile)
        {
            var views = new List<View>();

            // OrderBy is a stable sort, so elements with equal Sequence keep their profile order.
            // An element whose Id appears twice in the profile produces its views twice, with its
            // bindings registered twice.
            foreach (var element in profile.Elements.OrderBy(x => x.Sequence))
            {
                // Each element is checked against every identifier below. Because the identifiers
                // are all distinct, one element yields views from at most one factory. For
                // example, an element {Id "WorkOrder_Asset", Sequence 2} skips all other calls and
                // adds CreateAsset's four views at the second position.
                CreateControl(views, context, set, element, "WorkOrder_Site", CreateSiteLocation);
                CreateControl(views, context, set, element, "WorkOrder_GeoLocation", CreateWorkOrderGeoLocation);
                CreateControl(views, context, set, element, "WorkOrder_Asset", CreateAsset);
                CreateControl(views, context, set, element, "WorkOrder_AssetGeoLocation", CreateWorkOrderAssetGeoLocation);
                CreateControl(views, context, set, element, "WorkOrder_WorkRequired", CreateWorkRequired);
                CreateControl(views, context, set, element, "WorkOrder_CompleteByDate", CreateCompletedBy);
                CreateControl(views, context, set, element, "WorkOrder_Importance", CreateImportance);
                CreateControl(views, context, set, element, "WorkOrder_GeneralLedger", CreateGeneralLedger);
                CreateControl(views, context, set, element, "WorkOrder_Spares", CreateSpares);
                CreateControl(views, context, set, element, "WorkOrder_Requester", CreateRequester);
                CreateControl(views, context, set, element, "WorkOrder_SiteContact1", CreateSiteContact1);
                CreateControl(views, context, set, element, "WorkOrder_SiteContact2", CreateSiteContact2);
                CreateControl(views, context, set, element, "WorkOrder_StartOnDate", CreateStartOnDate);
                CreateControl(views, context, set, element, "WorkOrder_ReceivedOnDate", CreateReceivedOnDate);
                CreateControl(views, context, set, element, "WorkOrder_RequiredByDate", CreateRequiredByDate);
                CreateControl(views, context, set, element, "WorkOrder_Interval", CreateInterval);
                CreateControl(views, context, set, element, "WorkOrder_DurationInDays", CreateDurationInDays);
                CreateControl(views, context, set, element, "WorkOrder_EstimatedDuration", CreateEstimatedDuration);
                CreateControl(views, context, set, element, "WorkOrder_EstimatedDowntime", CreateEstimatedDowntime);
                CreateControl(views, context, set, element, "WorkOrder_PermitNumber", CreatePermitNumber);
                CreateControl(views, context, set, element, "WorkOrder_ProgressPercentage", CreateProgressPercentage);
                CreateControl(views, context, set, element, "WorkOrder_ProposalNumber", CreateProposalNumber);
                CreateControl(views, context, set, element, "WorkOrder_Originator", CreateOriginator);
                CreateControl(views, context, set, element, "WorkOrder_ResponsibleSection", CreateResponsibleSection);
                CreateControl(views, context, set, element, "WorkOrder_ResponsibleTrade", CreateResponsibleTrade);
                CreateControl(views, context, set, element, "WorkOrder_ResponsibleStaff", CreateResponsibleStaff);
                CreateControl(views, context, set, element, "WorkOrder_InvestigatedBy", CreateInvestigatedBy);
                CreateControl(views, context, set, element, "WorkOrder_InvestigatedOn", CreateInvestigatedOn);
                CreateControl(views, context, set, element, "WorkOrder_ApprovedBy", CreateApprovedBy);
                CreateControl(views, context, set, element, "WorkOrder_ApprovedOn", CreateApprovedOn);
                CreateControl(views, context, set, element, "WorkOrder_Event", CreateEvent);
                CreateControl(views, context, set, element, "WorkOrder_WorkClassification1", CreateWorkClassification1);
                CreateControl(views, context, set, element, "WorkOrder_WorkClassification2", CreateWorkClassification2);
                CreateControl(views, context, set, element, "WorkOrder_WorkClassification3", CreateWorkClassification3);
                CreateControl(views, context, set, element, "WorkOrder_WorkClassification4", CreateWorkClassification4);
                CreateControl(views, context, set, element, "WorkOrder_WorkClassification5", CreateWorkClassification5);
                CreateControl(views, context, set, element, "WorkOrder_TaskClassification1", CreateTaskClassification1);
                CreateControl(views, context, set, element, "WorkOrder_TaskClassification2", CreateTaskClassification2);
                CreateControl(views, context, set, element, "WorkOrder_TaskClassification3", CreateTaskClassification3);
                CreateControl(views, context, set, element, "WorkOrder_TaskClassification4", CreateTaskClassification4);
                CreateControl(views, context, set, element, "WorkOrder_TaskClassification5", CreateTaskClassification5);
                CreateControl(views, context, set, element, "WorkOrder_TaskClassification6", CreateTaskClassification6);
                CreateControl(views, context, set, element, "WorkOrder_TaskClassification7", CreateTaskClassification7);
                CreateControl(views, context, set, element, "WorkOrder_TaskClassification8", CreateTaskClassification8);
                CreateControl(views, context, set, element, "WorkOrder_GeographicNotes", CreateGeographicNotes);
                CreateControl(views, context, set, element, "WorkOrder_WorkOrderNotes", CreateNotes);
                CreateControl(views, context, set, element, "WorkOrder_ReferenceAsset", CreateReferenceAsset);
                CreateControl(views, context, set, element, "WorkOrder_MeasurementUnit", CreateMeasurementUnit);
                CreateControl(views, context, set, element, "WorkOrder_SLA", CreateSla);
                CreateControl(views, context, set, element, "WorkOrder_PlanningAndSchedulingPriority", CreatePlanningAndSchedulingPriority);
                CreateControl(views, context, set, element, "WorkOrder_PlanningAndSchedulingEvent", CreatePlanningAndSchedulingEvent);
                CreateControl(views, context, set, element, "WorkOrder_Length", CreateLength);
                CreateControl(views, context, set, element, "WorkOrder_CostCentre", CreateCostCentre);
                CreateControl(views, context, set, element, "WorkOrder_PlanningAndSchedulingStatus", CreatePlanningAndSchedulingStatus);
                CreateControl(views, context, set, element, "WorkOrder_WorkOrderStatus", CreateWorkOrderStatus);
                CreateControl(views, context, set, element, "WorkOrder_PlanningAndSchedulingTimesScheduled", CreatePlanningAndSchedulingTimesScheduled);
                CreateControl(views, context, set, element, "WorkOrder_MotionType", CreateMotionType);
                CreateControl(views, context, set, element, "WorkOrder_ParentWorkOrder", CreateParentWorkOrder);
                CreateControl(views, context, set, element, "WorkOrder_StartPosition", CreateStartPosition);
                CreateControl(views, context, set, element, "WorkOrder_EndPosition", CreateEndPosition);
                CreateControl(views, context, set, element, "WorkOrder_AssetLocationGeoLocation", CreateWorkOrderAssetLocationGeoLocation);
                CreateControl(views, context, set, element, "WorkOrder_IsScheduled", CreateIsScheduled);
                CreateControl(views, context, set, element, "WorkOrder_PermitRequired", CreatePermitRequired);
                CreateControl(views, context, set, element, "WorkOrder_Investigated", CreateInvestigated);
                CreateControl(views, context, set, element, "WorkOrder_Approved", CreateApproved);
            }

            // Views are attached only after every element has been processed, in the order they
            // were collected. Their order in the container therefore matches the Sequence ordering
            // above.
            views.ForEach(cb => container.AddView(cb));

            return container;
        }

        /// <summary>
        /// Returns the blank, default, barcode and free-text asset layouts in that order, and all
        /// four are added to the container. Each one binds Visibility to the same AssetLookupResult
        /// with a different converter parameter. Which layouts are visible therefore depends on how
        /// the converter compares the current result to that parameter.
        /// </summary>
        private static View[] CreateAsset(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            return new View[] {CreateAssetBlank(context, set), CreateAssetDefault(context, set), CreateAssetBarcode(context, set), CreateAssetFreeText(context, set) };
        }

        /// <summary>
        /// Lookup row used when the asset was resolved by barcode. Line1 shows vm.Asset.Barcode,
        /// and the row runs ViewAssetLookupResultCommand through its Command binding.
        /// </summary>
        private static View CreateAssetBarcode(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var layout = CreateLookupLayout(context, AppResources.LabelAsset, Resource.Drawable.ic_asset_24dp);
            set.Bind(layout).For(p => p.Line1).To(vm => vm.Asset.Barcode);
            set.Bind(layout).For(p => p.Command).To(vm => vm.ViewAssetLookupResultCommand);
            // The converter parameter is the enum member name produced by ToString, here
            // "Barcode". The converter receives a string, not the AssetLookupResult value.
            set.Bind(layout).For(v => v.Visibility).To(vm => vm.AssetLookupResult).WithConversion("AssetLookupResultToVisibility", AssetLookupResult.Barcode.ToString());

            return layout;
        }

        private static View CreateAssetBlank(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            // Lookup row for the case where no asset has been resolved. Among the two variants
            // shown, only this one gets the accessibility id "LookupAsset".
            var layout = CreateLookupLayout(context, AppResources.LabelAsset, Resource.Drawable.ic_asset_24dp).WithAccessibilityId("LookupAsset");
            // Line1 is set once to fixed text rather than bound, so it does not change when the
            // view model changes.
            layout.Line1 = AppResources.LabelNotDefined;
            set.Bind(layout).For(p => p.Command).To(vm => vm.ViewAssetLookupResultCommand);
            // Same visibility binding as the barcode variant, but with the parameter "None", taken
            // from AssetLookupResult.None.ToString().
            set.Bind(layout).For(v => v.Visibility).To(vm => vm.AssetLookupResult).WithConversion("AssetLookupResultToVisibility", AssetLookupResult.None.ToString());

            return layout;
        }
    }
}
