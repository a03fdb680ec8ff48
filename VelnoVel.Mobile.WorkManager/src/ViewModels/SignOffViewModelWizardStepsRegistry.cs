/*
 * Holds the ordered list of sign-off wizard steps and lets callers reshape it. A waiver-documents
 * step can be added at the front or dropped. When the app feature allows, either signature step
 * can be removed according to the chosen signature option. The index constants fit the full
 * five-step layout: waiver, contractor signature, details, feedback, then client signature.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Features;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class SignOffViewModelWizardStepsRegistry : MxpWizardStepRegistry
    {
        /// <summary>
        /// Example: after ShowWaiverDocuments(true) with no signature step removed, the list is
        /// waiver 0, contractor 1, details 2, feedback 3, client 4; removing any step shifts the
        /// later positions so these values stop lining up.
        /// </summary>
        public const int StepClientSignature = 4;
        public const int StepContractorSignature = 1;
        public const int StepFeedbackDetails = 3;
        public const int StepMandatoryDocuments = 0;
        public const int StepWorkOrderDetails = 2;

        public SignOffViewModelWizardStepsRegistry()
        {
            // Starts with four steps and no waiver step, so every position here is one lower than
            // its constant until the waiver step is inserted.
            WizardSteps = new List<MxpWizardStepInfo>
            {
                new MxpWizardStepInfo { NavigationKey = "SignOffContractorSignature", Title = AppResources.LabelArtisanSignature },
                new MxpWizardStepInfo { NavigationKey = "SignOffDetails", Title = AppResources.TabDetails },
                new MxpWizardStepInfo { NavigationKey = "SignOffFeedback", Title = AppResources.TabFeedback }, 
                new MxpWizardStepInfo { NavigationKey = "SignOffClientSignature", Title = AppResources.LabelClientSignature }
            };
        }

        /// <summary>
        /// None removes both signature steps, Client removes the contractor step and Artisan
        /// removes the client step; Single throws if the step is already gone, so a second call
        /// that removes the same step fails.
        /// </summary>
        public void ShowSignatureOptions(WorkSignOffSignatureOption workSignOffSignatureOption)
        {
            var features = Mxp.App.Features;
            if (features.CanToggleWorkSignOffSignatureSteps())
            {
                if (workSignOffSignatureOption == WorkSignOffSignatureOption.None ||
                    workSignOffSignatureOption == WorkSignOffSignatureOption.Client)
                {
                    MxpWizardStepInfo contractorSignatureForRemoval = WizardSteps.Single(x => x.NavigationKey == "SignOffContractorSignature");
                    WizardSteps.Remove(contractorSignatureForRemoval);
                }

                if (workSignOffSignatureOption == WorkSignOffSignatureOption.None ||
                    workSignOffSignatureOption == WorkSignOffSignatureOption.Artisan)
                {
                    MxpWizardStepInfo clientSignatureForRemoval = WizardSteps.Single(x => x.NavigationKey == "SignOffClientSignature");
                    WizardSteps.Remove(clientSignatureForRemoval);
                }
            }
        }

        public void ShowWaiverDocuments(bool show)
        {
            if (show)
            {
                // The Any check keeps repeated calls from inserting a second waiver step.
                if (!WizardSteps.Any(x => x.NavigationKey == "SignOffWaiverDocuments"))
                {
                    WizardSteps.Insert(0, (new MxpWizardStepInfo() { NavigationKey = "SignOffWaiverDocuments", Title = AppResources.LabelWaiverDocuments }));
                }
            }
            if(!show)
            {
                if (WizardSteps.Any(x => x.NavigationKey == "SignOffWaiverDocuments"))
                {
                    MxpWizardStepInfo documentsForRemoval = WizardSteps.Single(x => x.NavigationKey == "SignOffWaiverDocuments");
                    WizardSteps.Remove(documentsForRemoval);
                }

            }
        }
    }
}
