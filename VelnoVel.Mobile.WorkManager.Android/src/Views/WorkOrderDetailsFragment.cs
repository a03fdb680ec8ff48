/*
 * Builds the work order details tab in code rather than from a layout file: a vertical column
 * holding an error bar, a status control and a scrolling body. OnCreateView creates one fluent
 * binding set and passes it to each Create helper, which registers its bindings on it. Apply runs
 * once, after all three views are added. The scrolling body is filled by
 * WorkOrderDetailsViewBuilder from the work manager profile in app state. OnActivityCreated passes
 * the work order code to SetHomeAsUpIndicator.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Theme;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.Controls;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
    [Register("velnovel.mobile.workmanager.views.WorkOrderDetailsFragment")]
    public class WorkOrderDetailsFragment : MxpFragment<DetailsViewModel>
    {
        public WorkOrderDetailsFragment()
        {
        }

        public WorkOrderDetailsFragment(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override string ViewModelTag => "WorkOrder_DetailsTab";

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // The null-conditional chain passes null when the view model or its work order is not
            // yet set.
            this.SetHomeAsUpIndicator(ViewModel?.WorkOrder?.Code);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var linearLayout = new LinearLayout(Activity) { Orientation = Orientation.Vertical, LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent) };
            // Each helper adds its bindings to this set, so the set must be created before the
            // helpers run and applied after them.
            var set = this.CreateBindingSet<WorkOrderDetailsFragment, DetailsViewModel>();
            linearLayout.AddView(CreateErrorBar(Activity, set));
            linearLayout.AddView(CreateStatusControl(Activity, set));
            linearLayout.AddView(CreateDynamicContent(Activity, set));
            set.Apply();

            return linearLayout;
        }

        private View CreateDynamicContent(Context context, MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var scrollView = new ScrollView(context);
            scrollView.SetBackgroundColor(Colors.WindowBackgroundColor);
            scrollView.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            var linearLayout = new LinearLayout(context) { Orientation = Orientation.Vertical, LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent) };
            var workOrderDetailsViewBuilder = new WorkOrderDetailsViewBuilder();
            var state = Mxp.App.State();
            // The builder receives the same binding set, so its fields bind in the single Apply
            // call. The layout it returns, which need not be the one passed in, is what goes into
            // the scroll view.
            linearLayout = workOrderDetailsViewBuilder.Build(linearLayout, context, set, state.WorkManagerProfile);
            scrollView.AddView(linearLayout);

            return scrollView;
        }

        private static View CreateStatusControl(Context context, MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            var workOrderMobileStatus = new WorkOrderMobileStatus(context);
            // The height is a fixed dimension resource converted from dp to pixels.
            var layoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, context.DpToPixels(Resource.Dimension.default_list_v_subcontent_padding));
            workOrderMobileStatus.LayoutParameters = layoutParameters;
            // Bound to the whole view model as well as to individual work order fields.
            set.Bind(workOrderMobileStatus).For(p => p.DetailsViewModel).To(vm => vm);
            set.Bind(workOrderMobileStatus).For(p => p.WorkOrder).To(vm => vm.WorkOrder);
            set.Bind(workOrderMobileStatus).For(p => p.SystemOptions).To(vm => vm.SystemOptions);
            // Status and Progress bind to nested WorkOrder paths, separately from the WorkOrder
            // binding above.
            set.Bind(workOrderMobileStatus).For(p => p.Status).To(vm => vm.WorkOrder.MobileStatus);
            set.Bind(workOrderMobileStatus).For(p => p.Progress).To(vm => vm.WorkOrder.Progress);

            return workOrderMobileStatus;
        }

        private static View CreateErrorBar(Context context, MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<WorkOrderDetailsFragment, DetailsViewModel> set)
        {
            // A horizontal red strip with a weighted label on the left and a bold View link on the
            // right.
            var errorLinearLayout = new LinearLayout(context) { Orientation = Orientation.Horizontal };
            errorLinearLayout.SetBackgroundColor(Colors.Red400);

            var linearLayoutLayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, context.DpToPixels(Resource.Dimension.control_navigation_size));
            errorLinearLayout.LayoutParameters = linearLayoutLayoutParameters;

            // The same padding is used as the label's left margin and the link's right margin.
            var padding = context.DpToPixels(Resource.Dimension.default_text_padding);
            var labelTextView = CreateErrorTextView(context, AppResources.LabelErrors, Colors.White);
            // Weight 1 lets the label take all leftover width, which pushes the link to the right
            // edge.
            var labelTextViewLayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 1f);
            labelTextViewLayoutParameters.SetMargins(padding, 0, 0, 0);
            labelTextView.LayoutParameters = labelTextViewLayoutParameters;

            var viewErrorsTextView = CreateErrorTextView(context, AppResources.View, Colors.White, TypefaceStyle.Bold);
            // MatchParent height with centred gravity makes the link span the full bar height.
            var viewErrorsTextViewLayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent);
            viewErrorsTextViewLayoutParameters.SetMargins(0, 0, padding, 0);
            viewErrorsTextView.LayoutParameters = viewErrorsTextViewLayoutParameters;

            errorLinearLayout.AddView(labelTextView);
            errorLinearLayout.AddView(viewErrorsTextView);

            // The bar is shown or hidden from HasErrors through the Visibility value converter.
            set.Bind(errorLinearLayout).For("Visibility").To(vm => vm.HasErrors).WithConversion("Visibility");
            // A tap on the link runs ShowErrorsCommand.
            set.Bind(viewErrorsTextView).For("Click").To(vm => vm.ShowErrorsCommand);

            return errorLinearLayout;
        }

        /// <summary>
        /// Makes a vertically centred text view in the given colour; a typeface style is applied
        /// only when one is supplied.
        /// </summary>
        private static Android.Widget.TextView CreateErrorTextView(Context context, string label, Android.Graphics.Color color, TypefaceStyle? typefaceStyle = null)
        {
            var textView = new Android.Widget.TextView(context) { Text = label, Gravity = GravityFlags.CenterVertical };
            textView.SetTextColor(color);
            if (typefaceStyle.HasValue)
            {
                // A null typeface keeps the default family and applies only the style.
                textView.SetTypeface(null, typefaceStyle.Value);
            }

            return textView;
        }
    }
}
