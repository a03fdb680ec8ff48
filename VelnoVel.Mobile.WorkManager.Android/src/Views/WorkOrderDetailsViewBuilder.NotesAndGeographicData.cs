/*
 * Builds the description layouts for task classification 8, geographic notes, notes, reference
 * asset, measurement unit, SLA and planning and scheduling priority on the work order details
 * screen. Each method creates one layout labelled with a resource string and registers bindings on
 * the shared set. Line1, and for coded values also Line2, are bound to properties of the view
 * model's WorkOrder. The layout is then returned as a one-element array. The bindings are only
 * recorded on the set, so they take effect once the caller applies it.
 */
using Android.Content;
using Android.Views;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Extensions;

using VelnoVel.Mobile.WorkManager.Extensions;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.Services;
using VelnoVel.Mobile.WorkManager.ViewModels;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Views
{
	public partial class WorkOrderDetailsViewBuilder
	{
		

		/// <summary>
		/// Like every method in this part, it returns an array holding exactly one view.
		/// </summary>
		private static View[] CreateTaskClassification8(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
		{
			// Description
			var objDescriptionLayoutClassification8 = CreateDescriptionLayout(context, AppResources.LabelTaskClassification8);
			// Shows the code on Line1 and its description on Line2, the same two-line pattern used
			// for reference asset and measurement unit.
			set.Bind(objDescriptionLayoutClassification8).For(p => p.Line1).To(vm => vm.WorkOrder.TaskClassification8ValueCode);
			set.Bind(objDescriptionLayoutClassification8).For(p => p.Line2).To(vm => vm.WorkOrder.TaskClassification8ValueDescription);
			
			return new View[] { 
				objDescriptionLayoutClassification8
			};
		}

		private static View[] CreateGeographicNotes(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
		{
			// Description
			var objDescriptionLayoutGeographicNotes = CreateDescriptionLayout(context, AppResources.LabelGeographicNotes);
			// Only Line1 is bound, so Line2 keeps whatever CreateDescriptionLayout set up.
			set.Bind(objDescriptionLayoutGeographicNotes).For(p => p.Line1).To(vm => vm.WorkOrder.GeographicDataNotes);

			return new View[] {
				objDescriptionLayoutGeographicNotes
			};
		}

		private static View[] CreateNotes(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
		{
			// Description
			var objDescriptionLayoutNotes = CreateDescriptionLayout(context, AppResources.LabelNotes);
			// Binds the work order's own Notes, which is a different property from
			// GeographicDataNotes in CreateGeographicNotes.
			set.Bind(objDescriptionLayoutNotes).For(p => p.Line1).To(vm => vm.WorkOrder.Notes);
			
			return new View[] {
				objDescriptionLayoutNotes
			};
		}

		private static View[] CreateReferenceAsset(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
		{
			// Description
			var objDescriptionLayoutReferenceAsset = CreateDescriptionLayout(context, AppResources.LabelReferenceAsset);
			// Both lines read the GeographicData reference asset fields, code first and
			// description second.
			set.Bind(objDescriptionLayoutReferenceAsset).For(p => p.Line1).To(vm => vm.WorkOrder.GeographicDataReferenceAssetCode);
			set.Bind(objDescriptionLayoutReferenceAsset).For(p => p.Line2).To(vm => vm.WorkOrder.GeographicDataReferenceAssetDescription);
			
			return new View[] {
				objDescriptionLayoutReferenceAsset
			};
		}

		private static View[] CreateMeasurementUnit(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
		{
			// Description
			var objDescriptionLayoutMeasurementUnit = CreateDescriptionLayout(context, AppResources.LabelMeasurementUnit);
			set.Bind(objDescriptionLayoutMeasurementUnit).For(p => p.Line1).To(vm => vm.WorkOrder.GeographicDataMeasurementUnitCode);
			set.Bind(objDescriptionLayoutMeasurementUnit).For(p => p.Line2).To(vm => vm.WorkOrder.GeographicDataMeasurementUnitDescription);
			
			return new View[] {
				objDescriptionLayoutMeasurementUnit
			};
		}

		private static View[] CreateSla(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
		{
			// Description
			var objDescriptionLayoutSla = CreateDescriptionLayout(context, AppResources.LabelSLA);
			// Only the SLA code is bound here, with no description on Line2.
			set.Bind(objDescriptionLayoutSla).For(p => p.Line1).To(vm => vm.WorkOrder.ServiceLevelAgreementCode);

			return new View[] {
				objDescriptionLayoutSla
			};
		}

		private static View[] CreatePlanningAndSchedulingPriority(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
		{
			// Description
			var objDescriptionLayoutPriority = CreateDescriptionLayout(context, AppResources.LabelPSPriority);
			
			// The label uses LabelPSPriority, but the bound value is the general
			// WorkOrder.Priority property.
			set.Bind(objDescriptionLayoutPriority).For(p => p.Line1).To(vm => vm.WorkOrder.Priority);

			return new View[] {
				objDescriptionLayoutPriority
			};
		}

	}
}
