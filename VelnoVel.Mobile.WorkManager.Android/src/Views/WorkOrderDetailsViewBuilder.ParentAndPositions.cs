/*
 * Factory methods that each build one detail control for the work order details screen and
 * register its bindings in the given set. They share the CreateControlDelegate signature, so the
 * builder can treat them the same way. The factories here return arrays of one view, even though
 * the signature allows several. In MvvmCross the bindings only take effect when the caller applies
 * the set.
 */
using Android.Content;
using Android.Views;

using MvvmCross.Binding.BindingContext;

using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;

using AView = Android.Views.View;

namespace VelnoVel.Mobile.WorkManager.Views
{
	public partial class WorkOrderDetailsViewBuilder
	{
		/// <summary>
		/// Shared signature of the control factories; the returned views are placed by the caller.
		/// </summary>
		private delegate AView[] CreateControlDelegate(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set);

		private static AView[] CreateParentWorkOrder(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
		{
			// The parent's code goes on the first line and its description on the second.
			var control = CreateDescriptionLayout(context, AppResources.LabelParentWorkOrder);

			_ = set.Bind(control)
					.For(p => p.Line1)
					.To(vm => vm.WorkOrder.ParentWorkOrderCode);

			_ = set.Bind(control)
					.For(p => p.Line2)
					.To(vm => vm.WorkOrder.ParentWorkOrderDescription);

			return new AView[] { control };
		}

		private static AView[] CreateStartPosition(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
		{
			var control = CreateDescriptionLayout(context, AppResources.LabelStartPosition);

			// The position text is bound to the first line only.
			_ = set.Bind(control)
					.For(p => p.Line1)
					.To(vm => vm.WorkOrder.GeographicDataStartPosition);

			return new AView[] { control };
		}

		private static AView[] CreateEndPosition(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
		{
			var control = CreateDescriptionLayout(context, AppResources.LabelEndPosition);

			_ = set.Bind(control)
					.For(p => p.Line1)
					.To(vm => vm.WorkOrder.GeographicDataEndPosition);

			return new AView[] { control };
		}

		private static AView[] CreateWorkOrderAssetLocationGeoLocation(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
		{
			var control = CreateLookupLayout(context, AppResources.LabelAssetGps, Resource.Drawable.ic_baseline_map_24)
				.WithAccessibilityId("LookupWorkOrderAssetLocation");

			_ = set.Bind(control)
					.For(p => p.Command)
					.To(vm => vm.ViewWorkOrderAssetLocationGeoLocationCommand);

			// The "Visibility" converter turns the flag into view visibility, so the map lookup
			// shows only while CanAddAndEditSparesPhase2 is true.
			_ = set.Bind(control)
					.For("Visibility")
					.To(vm => vm.CanAddAndEditSparesPhase2)
					.WithConversion("Visibility", null);

			return new AView[] { control };
		}
	}
}
