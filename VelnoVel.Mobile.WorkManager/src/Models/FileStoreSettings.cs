/*
 * Holds file storage limits and the list of accepted file types, as an Entity that can be sent
 * over HTTP. Scalar properties go through the base SetProperty helpers, and ModifiedOn is stamped
 * when the object is constructed.
 */
using System;
using System.Collections.ObjectModel;
using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Models;

namespace VelnoVel.Mobile.WorkManager.Models {
    public class FileStoreSettings : Entity, IHttpEntity {

        #region variables

        private ObservableCollection<FileType> _fileTypes;
        private long _maximumFileSizeKb;
        private DateTime? _modifiedOn;
        private long _totalSizeLimitMb;

        #endregion

        public FileStoreSettings () {
            // Assigns through the property setter, so SetDateTimeProperty handles the value; the
            // time comes from SystemTime.Now, not from DateTime.Now.
            this.ModifiedOn = VelnoVel.Core.SystemTime.Now ();
        }

        #region accessors

        public ObservableCollection<FileType> FileTypes {
            get {
                // Created on first read, so callers can add to FileTypes without a null check even
                // if the property was never set or was set to null.
                if (_fileTypes == null)
                    _fileTypes = new ObservableCollection<FileType> ();
                return _fileTypes;
            }
            set {
                SetProperty (ref _fileTypes, value);
            }
        }

        public long MaximumFileSizeKb {
            get {
                return _maximumFileSizeKb;
            }
            set {
                SetProperty (ref _maximumFileSizeKb, value);
            }
        }

        public DateTime? ModifiedOn {
            get {
                return _modifiedOn;
            }
            set {
                SetDateTimeProperty (ref _modifiedOn, value);
            }
        }

        public long TotalSizeLimitMb {
            get {
                return _totalSizeLimitMb;
            }
            set {
                SetProperty (ref _totalSizeLimitMb, value);
            }
        }

        #endregion

    }
}
