/*
 * A persistable record of a temporary file: its name with extension, path, size and ids, plus
 * captions for view and delete buttons.
 */
using VelnoVel.Mobile.Core.Models;
using SQLite;

namespace VelnoVel.Mobile.WorkManager.Models
{
    public class TemporaryFileInfo : Entity
    {
        private string _fileNameAndExtension;
        private string _filePath;
        private long? _size;
        private int? _tempFileId;
        private int _userProfileConnectionId;

        /// <summary>
        /// The captions are read from AppResources on every get, and Ignore keeps them out of the
        /// SQLite table. UserProfileConnectionId is a plain int here, so it defaults to 0 rather
        /// than null.
        /// </summary>
        [Ignore]
        public string ButtonViewCaption => Resources.AppResources.ButtonView;

        [Ignore]
        public string ButtonDeleteCaption => Resources.AppResources.ButtonDelete;

        public string FileNameAndExtension
        {
            get { return _fileNameAndExtension; }
            set { SetProperty(ref _fileNameAndExtension, value); }
        }

        public string FilePath
        {
            get { return _filePath; }
            set { SetProperty(ref _filePath, value); }
        }

        public long? Size
        {
            get { return _size; }
            set { SetProperty(ref _size, value); }
        }

        public int? TempFileId
        {
            get { return _tempFileId; }
            set { SetProperty(ref _tempFileId, value); }
        }

        public int UserProfileConnectionId
        {
            get { return _userProfileConnectionId; }
            set { SetProperty(ref _userProfileConnectionId, value); }
        }
    }
}
