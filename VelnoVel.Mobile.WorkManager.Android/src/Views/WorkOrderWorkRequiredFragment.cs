/*
 * Inflates the work-required wizard step and keeps its text field. When a wizard-step hint for
 * this step arrives and no work text has been entered yet, it focuses that field with the soft
 * keyboard.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using VelnoVel.Mobile.Core.Hints;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
    /// <summary>
    /// Wizard step where the technician describes the work required.
    /// </summary>
    [Android.Runtime.Register("velnovel.mobile.workmanager.views.WorkOrderWorkRequiredFragment")]
    public class WorkOrderWorkRequiredFragment : MxpWizardStepFragment
    {
        /// <summary>
        /// Null until OnCreateView runs, so hints that arrive earlier skip the focus call through
        /// the null-conditional.
        /// </summary>
        private EditText _textWorkRequired;

        public WorkOrderWorkRequiredFragment() : base()
        { }

        public WorkOrderWorkRequiredFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        { }

        public override string ViewModelTag => "WorkOrderCreateWorkRequired";

        /// <summary>
        /// Null when another view model type is bound; the text check then sees null, counts it as
        /// empty, and still focuses the field.
        /// </summary>
        private WorkOrderCreateViewModel WorkOrderCreateViewModel => ViewModel as WorkOrderCreateViewModel;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = BindingInflate(Resource.Layout.fragment_work_order_create_work_required, inflater, container, false);
            _textWorkRequired = view.FindViewById<EditText>(Resource.Id.text_work_required);
            return view;
        }

        protected override void OnChangePresentation(IMxpPresentationHint hint)
        {
            // Step 1 is this page's index in the wizard order.
            if (hint.TryCast<WorkOrderCreateWizardStepHint>(out var vmHint) && vmHint.Step == WorkOrderCreateWizardStepsRegistry.StepWorkRequired)
            {
                // Focuses the field and opens the keyboard only when nothing has been entered yet,
                // so existing text is not disturbed.
                if (string.IsNullOrWhiteSpace(WorkOrderCreateViewModel?.WorkOrder?.WorkRequired))
                {
                    // Whitespace-only text such as "  " also counts as empty, so the cursor is
                    // placed after it.
                    _textWorkRequired?.ShowSoftKeyboard(Activity).SelectEndOfText();
                }
            }
            // Runs for every hint, including hints for other steps.
            base.OnChangePresentation(hint);
        }
    }
}
