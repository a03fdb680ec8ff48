/*
 * Turns a ChangeType value into a label for display. The enum's own name is the fallback, and each
 * value tested below replaces it with its localised text from AppResources. The method keeps no
 * state and reads the resources at each call, so the label follows whatever culture those
 * resources resolve to.
 */
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.Models {
    public static class ChangeTypeStrings {

        public static string Lookup(ChangeType changeType) {

            // The enum name is the default, so a value with no matching test below still returns
            // readable text; an undefined value cast from an int returns its number as text.
            string label = changeType.ToString ();

            // Each test is a separate if with no else, so every test runs and the last one that
            // matches sets the label.
            if (changeType == ChangeType.Create)
                label = AppResources.ChangeTypeCreate;

            if (changeType == ChangeType.Start)
                label = AppResources.ChangeTypeStart;

            if (changeType == ChangeType.Pause)
                label = AppResources.ChangeTypePause;

            if (changeType == ChangeType.Resume)
                label = AppResources.ChangeTypeResume;

            if (changeType == ChangeType.Stop)
                label = AppResources.ChangeTypeStop;

            if (changeType == ChangeType.Save)
                label = AppResources.ChangeTypeSave;

            if (changeType == ChangeType.Read)
                label = AppResources.ChangeTypeRead;

            if (changeType == ChangeType.RenameDocument)
                label = AppResources.ChangeTypeRenameDocument;

            if (changeType == ChangeType.SaveDocumentContent)
                label = AppResources.ChangeTypeSaveDocumentContent;

            if (changeType == ChangeType.DeleteDocument)
                label = AppResources.ChangeTypeDeleteDocument;

            if (changeType == ChangeType.StartTask)
                label = AppResources.ChangeTypeStartTask;

            if (changeType == ChangeType.SaveTask)
                label = AppResources.ChangeTypeSaveTask;

            if (changeType == ChangeType.SaveTaskLabour)
                label = AppResources.ChangeTypeSaveTaskLabour;

            if (changeType == ChangeType.SaveTaskSpare)
                label = AppResources.ChangeTypeSaveTaskSpare;

            if (changeType == ChangeType.DeleteTaskSpare)
                label = AppResources.ChangeTypeDeleteTaskSpare;

            if (changeType == ChangeType.SignOff)
                label = AppResources.ChangeTypeSignOff;

            if (changeType == ChangeType.Submit)
                label = AppResources.ChangeTypeSubmit;

            if (changeType == ChangeType.SaveWorkOrderDowntime)
                label = AppResources.ChangeTypeSaveWorkOrderDowntime;

            if (changeType == ChangeType.DeleteWorkOrderDowntime)
                label = AppResources.ChangeTypeDeleteWorkOrderDowntime;

            return label;
        }

    }
}
