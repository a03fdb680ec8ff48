/*
 * Builds the detail rows for work classifications 3 to 5 and task classifications 1 and 2 on the
 * work order details screen. Each method gets a layout titled with a localized label from
 * CreateDescriptionLayout, binds its first line to the classification value code and its second
 * line to the value description on the view model's WorkOrder, and returns that layout. The
 * bindings are only added to the shared fluent set, so they take effect once the caller applies
 * that set.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
  public partial class WorkOrderDetailsViewBuilder
  {
    /// <summary>
    /// Wraps the single row in an array, the same shape that each method here returns.
    /// </summary>
    private static View[] CreateWorkClassification3(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
    {
      var view = CreateDescriptionLayout(
        context, AppResources.LabelWorkClassification3);

      // MvvmCross watches each step of the vm.WorkOrder path, so the text can update when
      // WorkOrder is replaced or when the property raises a change notification.
      set.Bind(view).For(p => p.Line1).To(vm => vm.WorkOrder.WorkClassification3ValueCode);
      set.Bind(view).For(p => p.Line2).To(vm => vm.WorkOrder.WorkClassification3ValueDescription);

      return new [] { view };
    }
    
    private static View[] CreateWorkClassification4(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
    {
      var view = CreateDescriptionLayout(
        context, AppResources.LabelWorkClassification4);
      
      set.Bind(view).For(p => p.Line1).To(vm => vm.WorkOrder.WorkClassification4ValueCode);
      set.Bind(view).For(p => p.Line2).To(vm => vm.WorkOrder.WorkClassification4ValueDescription);

      return new [] { view };
    }
    
    private static View[] CreateWorkClassification5(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
    {
      var view = CreateDescriptionLayout(
        context, AppResources.LabelWorkClassification5);
      
      set.Bind(view).For(p => p.Line1).To(vm => vm.WorkOrder.WorkClassification5ValueCode);
      set.Bind(view).For(p => p.Line2).To(vm => vm.WorkOrder.WorkClassification5ValueDescription);
      
      return new [] { view };
    }
    
    /// <summary>
    /// Task classifications follow the same code-and-description pattern, but they read the
    /// TaskClassification properties of the same WorkOrder.
    /// </summary>
    private static View[] CreateTaskClassification1(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
    {
      var view = CreateDescriptionLayout(
        context, AppResources.LabelTaskClassification1);
      
      set.Bind(view).For(p => p.Line1).To(vm => vm.WorkOrder.TaskClassification1ValueCode);
      set.Bind(view).For(p => p.Line2).To(vm => vm.WorkOrder.TaskClassification1ValueDescription);
      
      return new [] { view };
    }
    
    private static View[] CreateTaskClassification2(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
    {
      var view = CreateDescriptionLayout(
        context, AppResources.LabelTaskClassification2);
      
      set.Bind(view).For(p => p.Line1).To(vm => vm.WorkOrder.TaskClassification2ValueCode);
      set.Bind(view).For(p => p.Line2).To(vm => vm.WorkOrder.TaskClassification2ValueDescription);
      
      return new [] { view };
    }
  }
}
