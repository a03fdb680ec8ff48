using AndroidX.RecyclerView.Widget;

namespace VelnoVel.Mobile.WorkManager.Views
{
	/// <summary>
	/// Represents a recycler view item decorator that adds spacing between filter tags
	/// </summary>
	public class FilterTagItemDecoration : RecyclerView.ItemDecoration
	{
		private readonly int _space;

		/// <summary>
		/// Initializes a new instance of the <see cref="FilterTagItemDecoration"/> class.
		/// </summary>
		/// <param name="space">Space.</param>
		public FilterTagItemDecoration(int space)
		{
			_space = space;
		}

		/// <summary>
		/// Defines the size and spacing on the recyclerView.
		/// </summary>
		/// <param name="outRect">Out rect.</param>
		/// <param name="view">View.</param>
		/// <param name="parent">Parent.</param>
		/// <param name="state">State.</param>
		public override void GetItemOffsets(Android.Graphics.Rect outRect, Android.Views.View view, RecyclerView parent, RecyclerView.State state)
		{
			base.GetItemOffsets(outRect, view, parent, state);

			// Left and right both get the space, so adjacent tags end up 2 × space apart. For
			// example, a space of 8 gives 16 px between tags and 8 px at each end.
			outRect.Left = _space;
			outRect.Bottom = 0;
			outRect.Right = _space;
			outRect.Top = 0;
		}
	}
}
