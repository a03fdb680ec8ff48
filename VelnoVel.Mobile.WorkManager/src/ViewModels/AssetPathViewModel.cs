/*
 * Turns a backslash-separated asset or component path from the navigation bundle into a list of
 * code/description entries for display. Initialise picks the page title from the path type and
 * then calls InitializeAssetPathCollection. That method splits the path, parses each segment, and
 * marks the first and last entries so the view can draw the ends of the path differently.
 */
using System.Collections.ObjectModel;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;


namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class AssetPathViewModel : MxpViewModel, IAssetPathViewModel
    {
        #region Properties

        public string PathTitle { get; private set; }

        public ObservableCollection<AssetPathModel> AssetPathCollection { get; set; }

        public bool Empty { get; set; }

        #endregion

        #region Methods

        public override void Initialise(IMxpBundle parameters)
        {
            base.Initialise(parameters);
            var model = parameters.Read<AssetOrComponentPath>("AssetOrComponentPath", null);
            if (model.PathType == PathType.Asset)
            {
                // A path type that is neither Asset nor Component leaves PathTitle unset.
                this.PathTitle = AppResources.PageAsset;
            }
            else if (model.PathType == PathType.Component)
            {
                this.PathTitle = AppResources.PageComponent;
            }

            this.InitializeAssetPathCollection(model.SlashPath);

        }

        public void InitializeAssetPathCollection(string slashPath)
        {
            // A null or empty path sets Empty and leaves AssetPathCollection as it was.
            if (string.IsNullOrEmpty(slashPath))
            {
                this.Empty = true;
                return;
            }
            else
            {
                this.Empty = false;
            }

            var splitChar = new string[] { "\\" };
            // Empty segments are dropped; "\[A] Site\[B] Pump" yields the two segments "[A] Site"
            // and "[B] Pump".
            var pathArray = slashPath.Split(splitChar, System.StringSplitOptions.RemoveEmptyEntries);

            this.AssetPathCollection = new ObservableCollection<AssetPathModel>();

            foreach (var path in pathArray)
            {
                var pathText = path.Trim();

                var model = this.PathTextToAssetPathModel(pathText);

                this.AssetPathCollection.Add(model);
            }
            // With a single segment, the second assignment overwrites this one, so the only entry
            // ends up as Last.
            this.AssetPathCollection[0].Position = AssetPathPosition.First;
            this.AssetPathCollection[this.AssetPathCollection.Count - 1].Position = AssetPathPosition.Last;
        }

        private AssetPathModel PathTextToAssetPathModel(string path)
        {
            var bracketEndIndex = path.IndexOf(']');
            // The code is the text between the first character and the first ']'; with no ']' it
            // is empty and the whole segment becomes the description.
            var code = bracketEndIndex < 0 ? string.Empty : path.Substring(1, bracketEndIndex - 1).Trim();
            // For "[B] Pump", ']' is at index 2, giving code "B" and description "Pump"; with no
            // ']' the index is -1, so the substring starts at 0.
            var description = path.Substring(bracketEndIndex + 1, path.Length - bracketEndIndex - 1).Trim();

            AssetPathModel model = new AssetPathModel()
            {
                Code = code,
                Description = description,
                Position = AssetPathPosition.Middle
            };

            return model;
        }

        #endregion
    }
}
