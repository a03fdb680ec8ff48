/*
 * A bindable asset entry for a task list. Code and description raise change notifications through
 * SetProperty, and IsExpandable is fixed at true.
 */
using VelnoVel.Mobile.Core.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class TaskAsset : BindableObject
    {
        private string _taskAssetCode;
        private string _taskAssetDescription;

        /// <summary>
        /// This is a plain auto-property, so setting it raises no change notification.
        /// </summary>
        public bool IsComplete { get; set; }
        public bool IsExpandable => true;

        public string TaskAssetCode
        {
            get => _taskAssetCode;
            set => SetProperty(ref _taskAssetCode, value);
        }

        public string TaskAssetDescription
        {
            get => _taskAssetDescription;
            set => SetProperty(ref _taskAssetDescription, value);
        }
    }
}
