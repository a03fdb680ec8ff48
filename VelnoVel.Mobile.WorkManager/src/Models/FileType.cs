/*
 * Describes one accepted file type by extension, group name and MIME type, and serves as the item
 * type of FileStoreSettings.FileTypes.
 */
using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.Mobile.Core.Models;

namespace VelnoVel.Mobile.WorkManager.Models {
    /// <summary>
    /// All three setters store values as given through SetProperty; no case or leading-dot
    /// normalising is done here, so any comparison has to account for that itself.
    /// </summary>
    public class FileType : Entity, IHttpEntity {

        #region variables

        private string _extension;
        private string _groupName;
        private string _mimeType;

        #endregion

        #region accessors

        public string Extension {
            get {
                return _extension;
            }
            set {
                SetProperty (ref _extension, value);
            }
        }

        public string GroupName {
            get {
                return _groupName;
            }
            set {
                SetProperty (ref _groupName, value);
            }
        }

        public string MimeType {
            get {
                return _mimeType;
            }
            set {
                SetProperty (ref _mimeType, value);
            }
        }

        #endregion

    }
}
