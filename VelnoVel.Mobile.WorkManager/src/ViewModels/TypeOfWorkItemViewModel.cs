/*
 * Represents one row of a type-of-work lookup list, either a selectable type of work or a group
 * header. Which constructor is called decides the base template key, so a type-of-work row starts
 * with GroupTitle null and a header row starts with LookupTypeOfWork null.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class TypeOfWorkItemViewModel :
        ListLookupItemViewModel
    {
        #region Fields ********************************************************

        string _groupTitle;
        LookupTypeOfWork _lookupTypeOfWork;

        #endregion

        #region Constructors **************************************************

        public TypeOfWorkItemViewModel(
            LookupTypeOfWork lookupTypeOfWork)
            : base(ListLookupItemTemplateKey.TypeOfWork)
        {
            // Null is rejected here, so a row built by this constructor always starts with a type
            // of work.
            Check.ArgumentNotNull(lookupTypeOfWork, nameof(lookupTypeOfWork));
            LookupTypeOfWork = lookupTypeOfWork;
        }

        public TypeOfWorkItemViewModel(
            string groupTitle)
            : base(ListLookupItemTemplateKey.TypeOfWorkGroup)
        {
            // Header rows must carry a title; only null is refused, not an empty string.
            Check.ArgumentNotNull(groupTitle, nameof(groupTitle));
            GroupTitle = groupTitle;
        }

        #endregion

        #region Properties ****************************************************

        public string GroupTitle
        {
            get => _groupTitle;
            set => SetProperty(ref _groupTitle, value);
        }

        public LookupTypeOfWork LookupTypeOfWork
        {
            get => _lookupTypeOfWork;
            set => SetProperty(ref _lookupTypeOfWork, value);
        }

        #endregion
    }
}
