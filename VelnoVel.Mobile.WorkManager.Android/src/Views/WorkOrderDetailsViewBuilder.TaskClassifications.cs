/*
 * Builds the work order details rows for task classifications 3 to 7. Each method creates one
 * description layout labelled with a localized resource string. It binds the layout's Line1 to
 * that classification's value code and Line2 to its value description on the view model's
 * WorkOrder, then returns the layout in a one-element View array. The methods share no state and
 * only add binding descriptions to the set they are given.
 */
using Android.Content;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Extensions;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
    public partial class WorkOrderDetailsViewBuilder
    {
        #region Task Classification 3

        /// <summary>
        /// The row label comes from AppResources.LabelTaskClassification3, and both bound values
        /// come from the matching TaskClassification3 properties of WorkOrder.
        /// </summary>
        private static View[] CreateTaskClassification3(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var taskClassification3DescriptionLayout = CreateDescriptionLayout(context, AppResources.LabelTaskClassification3);

            // Bind only records a binding description in set; MvvmCross attaches it to the layout
            // when the set is applied.
            set.Bind(taskClassification3DescriptionLayout).For(p => p.Line1).To(vm => vm.WorkOrder.TaskClassification3ValueCode);
            set.Bind(taskClassification3DescriptionLayout).For(p => p.Line2).To(vm => vm.WorkOrder.TaskClassification3ValueDescription);

            // Returned as an array with one element, the same shape every method in this file
            // returns.
            return new View[]
            {
                taskClassification3DescriptionLayout
            };
        }

        #endregion

        #region Task Classification 4

        /// <summary>
        /// Same pattern as classification 3, with 4 in the label resource and in both bound
        /// property names.
        /// </summary>
        private static View[] CreateTaskClassification4(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var taskClassification4DescriptionLayout = CreateDescriptionLayout(context, AppResources.LabelTaskClassification4);

            // Nothing checks that the label and properties share a number, so a wrong digit here
            // would show another classification's code under this label.
            set.Bind(taskClassification4DescriptionLayout).For(p => p.Line1).To(vm => vm.WorkOrder.TaskClassification4ValueCode);
            set.Bind(taskClassification4DescriptionLayout).For(p => p.Line2).To(vm => vm.WorkOrder.TaskClassification4ValueDescription);

            return new View[]
            {
                taskClassification4DescriptionLayout
            };
        }

        #endregion

        #region Task Classification 5

        /// <summary>
        /// Classification 5 row, built the same way as the others.
        /// </summary>
        private static View[] CreateTaskClassification5(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var taskClassification5DescriptionLayout = CreateDescriptionLayout(context, AppResources.LabelTaskClassification5);

            set.Bind(taskClassification5DescriptionLayout).For(p => p.Line1).To(vm => vm.WorkOrder.TaskClassification5ValueCode);
            set.Bind(taskClassification5DescriptionLayout).For(p => p.Line2).To(vm => vm.WorkOrder.TaskClassification5ValueDescription);

            return new View[]
            {
                taskClassification5DescriptionLayout
            };
        }

        #endregion

        #region Task Classification 6

        /// <summary>
        /// Classification 6 row, built the same way as the others.
        /// </summary>
        private static View[] CreateTaskClassification6(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var taskClassification6DescriptionLayout = CreateDescriptionLayout(context, AppResources.LabelTaskClassification6);

            set.Bind(taskClassification6DescriptionLayout).For(p => p.Line1).To(vm => vm.WorkOrder.TaskClassification6ValueCode);
            set.Bind(taskClassification6DescriptionLayout).For(p => p.Line2).To(vm => vm.WorkOrder.TaskClassification6ValueDescription);

            return new View[]
            {
                taskClassification6DescriptionLayout
            };
        }

        #endregion

        #region Task Classification 7

        /// <summary>
        /// Classification 7 row, the last of the sequence in this file.
        /// </summary>
        private static View[] CreateTaskClassification7(Context context, MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var taskClassification7DescriptionLayout = CreateDescriptionLayout(context, AppResources.LabelTaskClassification7);

            set.Bind(taskClassification7DescriptionLayout).For(p => p.Line1).To(vm => vm.WorkOrder.TaskClassification7ValueCode);
            set.Bind(taskClassification7DescriptionLayout).For(p => p.Line2).To(vm => vm.WorkOrder.TaskClassification7ValueDescription);

            // Each call creates a new layout and array, so calling the method twice gives two
            // separate rows, each with its own bindings.
            return new View[]
            {
                taskClassification7DescriptionLayout
            };
        }

        #endregion
    }
}
