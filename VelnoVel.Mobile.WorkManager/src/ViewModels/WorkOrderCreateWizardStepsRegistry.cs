/*
 * Lists the work order creation wizard's four steps in order: asset lookup, work required, photo
 * attachment and done.
 */
using System.Collections.Generic;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class WorkOrderCreateWizardStepsRegistry : MxpWizardStepRegistry
    {
        /// <summary>
        /// These constants are positions in WizardSteps, so reordering the list means updating
        /// them. For example, StepPhoto = 2 selects "WorkOrderCreateAttachPhoto".
        /// </summary>
        public const int StepAsset = 0;
        public const int StepDone = 3;
        public const int StepPhoto = 2;
        public const int StepWorkRequired = 1;

        public WorkOrderCreateWizardStepsRegistry()
        {
            // Three steps share the work order create title, and the photo step has its own.
            WizardSteps = new List<MxpWizardStepInfo>
            {
                new MxpWizardStepInfo("AssetLookup", AppResources.PageWorkOrderCreate),
                new MxpWizardStepInfo("WorkOrderCreateWorkRequired", AppResources.PageWorkOrderCreate),
                new MxpWizardStepInfo("WorkOrderCreateAttachPhoto",
                    AppResources.PageWorkOrderAttachPhoto),
                new MxpWizardStepInfo("WorkOrderCreateDone", AppResources.PageWorkOrderCreate)
            };
        }
    }
}
