/*
 * Holds two bindable flags for the documents screen, whether documents can be edited and whether
 * an edit is in progress, each raising change notices through SetProperty.
 */
using VelnoVel.Mobile.Core.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class DocumentsStateRules : BindableObject
    {
        private bool _canEditDocuments;
        private bool _busyEditingDocument;

        public bool CanEditDocuments
        {
            get { return _canEditDocuments; }
            set { SetProperty(ref _canEditDocuments, value); }
        }

        public bool BusyEditingDocument
        {
            get { return _busyEditingDocument; }
            set { SetProperty(ref _busyEditingDocument, value); }
        }
    }
}
