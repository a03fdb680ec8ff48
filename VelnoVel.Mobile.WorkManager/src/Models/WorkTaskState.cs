using VelnoVel.Mobile.Core.Models;

namespace VelnoVel.Mobile.WorkManager.Models
{
	/// <summary>
	/// List state of one row of the task list (visible, expanded, last of its block), keyed by
	/// the task's GroupKey or the asset code of an asset group. A row with a GroupTitle is a sub
	/// task or follow-up task heading.
	/// </summary>
	public class WorkTaskState : BindableObject
	{
		private string _groupTitle;
		private bool _isExpanded;
		private bool _isLastItem;
		private bool _isVisible;

		public WorkTaskState(string groupKey)
		{
			GroupKey = groupKey;
		}

		public string GroupKey { get; }

		public string GroupTitle
		{
			get { return _groupTitle; }
			set { SetProperty(ref _groupTitle, value); }
		}

		public bool IsExpanded
		{
			get { return _isExpanded; }
			set { SetProperty(ref _isExpanded, value); }
		}

		public bool IsGroup => !string.IsNullOrEmpty(GroupTitle);

		public bool IsLastItem
		{
			get { return _isLastItem; }
			set { SetProperty(ref _isLastItem, value); }
		}

		public bool IsVisible
		{
			get { return _isVisible; }
			set { SetProperty(ref _isVisible, value); }
		}
	}
}
