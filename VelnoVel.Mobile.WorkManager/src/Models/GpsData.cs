/*
 * Groups a set of GpsLocation points with a location type string, and reports whether any points
 * are present.
 */
using System.Collections.ObjectModel;
using VelnoVel.Mobile.Core.Models;

namespace VelnoVel.Mobile.WorkManager.Models {
    public class GpsData : Entity {

        #region variables

        private Collection<GpsLocation> _locations;
        private string _locationType;

        #endregion

        public GpsData () {}

        #region accessors
        
        public bool HasData {
            get {
                // Reads through the Locations getter, which creates an empty list when none is
                // set, so HasData returns false rather than throwing.
                return this.Locations.Count > 0;
            }
        }
        
        public Collection<GpsLocation> Locations {
            get {
                if (_locations == null)
                    _locations = new Collection<GpsLocation> ();
                return _locations;
            }
            set {
                // Stored directly; assigning null is harmless because the getter replaces it with
                // a new empty collection on the next read.
                _locations = value;
            }
        }

        public string LocationType {
            get {
                return _locationType;
            }
            set {
                SetProperty (ref _locationType, value);
            }
        }

        #endregion

    }
}
