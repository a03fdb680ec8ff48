/*
 * Base for lookup list item view models that carries a ListLookupItemTemplateKey. The key is set
 * by the constructor, only subclasses can change it, and each change is announced through
 * SetProperty.
 */
using VelnoVel.Mobile.WorkManager.Lookups;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public abstract class ListLookupItemViewModel : ItemViewModelBase
    {
        private ListLookupItemTemplateKey _lookupItemTemplateKey;

        protected ListLookupItemViewModel(ListLookupItemTemplateKey type)
        {
            LookupItemTemplateKey = type;
        }

        public ListLookupItemTemplateKey LookupItemTemplateKey
        {
            get => _lookupItemTemplateKey;
            protected set => SetProperty(ref _lookupItemTemplateKey, value);
        }
    }
}
