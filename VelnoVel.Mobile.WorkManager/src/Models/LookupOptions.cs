/*
 * Carries the paging settings for a lookup; the given LookupPageSettings is stored as is and can
 * be replaced later.
 */
namespace VelnoVel.Mobile.WorkManager.Models {
    public class LookupOptions {

        public LookupOptions (LookupPageSettings paging) {
            this.Paging = paging;
        }

        #region accessors

        public LookupPageSettings Paging {
            get;
            set;
        }

        #endregion

    }
}
