/*
 * Wraps the search phrase for a lookup query; the phrase is stored as given, including null.
 */
namespace VelnoVel.Mobile.WorkManager.Models {
    public class LookupCriteria {

        public LookupCriteria (string searchPhrase) {
            this.SearchPhrase = searchPhrase;
        }

        #region accessors

        public string SearchPhrase {
            get;
            set;
        }

        #endregion
    }
}
