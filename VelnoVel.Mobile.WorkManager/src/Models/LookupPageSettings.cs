/*
 * Skip and take values for paged lookups, defaulting to the first 50 rows; new
 * LookupPageSettings(50) asks for rows 51 to 100.
 */
namespace VelnoVel.Mobile.WorkManager.Models {
    public class LookupPageSettings {

        public LookupPageSettings (int skip = 0, int take = 50) {
            this.Skip = skip;
            this.Take = take;
        }

        #region accessors

        public int Skip {
            get;
            set;
        }

        public int Take {
            get;
            set;
        }

        #endregion

    }
}
