/*
 * A bindable code-and-description pair for one level of an asset path, with its position in the
 * path.
 */
using VelnoVel.Mobile.Core.Models;
using SQLite;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{

    public class AssetPathModel : BindableObject
    {
        #region Fields

        private string _code;
        private string _description;

        #endregion

        #region Properties

        public string Code
        {
            get => _code;
            set => SetProperty(ref _code, value);
        }

        /// <summary>
        /// Marked with SQLite's Ignore so it is not mapped to a column; Code "P1" shows as "[P1]".
        /// </summary>
        [Ignore]
        public string CodeWithSquareBrackets => "[" + this.Code + "]";

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        public AssetPathPosition Position { get; set; }

        #endregion
    }

}
