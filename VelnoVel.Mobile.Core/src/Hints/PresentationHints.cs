/*
 * Defines the hints a view model sends to its view. A common base holds the sending view model,
 * and each subclass adds the one value its view needs, if any. A receiver gets them as
 * IMxpPresentationHint and picks the kind with TryCast.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.Core.Hints
{
    public abstract class PresentationHintBase : IMxpPresentationHint
    {
        protected PresentationHintBase(IMxpViewModel viewModel)
        {
            Check.ArgumentNotNull(viewModel, nameof(viewModel));
            ViewModel = viewModel;
        }

        public IMxpViewModel ViewModel { get; }
    }

    public class HideKeyboardHint : PresentationHintBase
    {
        public HideKeyboardHint(IMxpViewModel viewModel) : base(viewModel)
        {
        }
    }

    /// <summary>
    /// Asks for the toolbar menu to be rebuilt and, when Title is not null, for the toolbar title to change.
    /// </summary>
    public class RefreshToolBarHint : PresentationHintBase
    {
        public RefreshToolBarHint(IMxpViewModel viewModel, string title) : base(viewModel)
        {
            Title = title;
        }

        public string Title { get; }
    }

    /// <summary>
    /// Tells the list view how many items are selected now.
    /// </summary>
    public class ListViewSelectedItemsChangedHint : PresentationHintBase
    {
        public ListViewSelectedItemsChangedHint(IMxpViewModel viewModel, int selectedItemCount) : base(viewModel)
        {
            SelectedItemCount = selectedItemCount;
        }

        public int SelectedItemCount { get; }
    }

    public class SelectTabHint : PresentationHintBase
    {
        /// <summary>
        /// Position is stored as given and no range is checked here, so a negative or too-large tab
        /// index reaches the receiver unchanged.
        /// </summary>
        public SelectTabHint(IMxpViewModel viewModel, int position) : base(viewModel)
        {
            Position = position;
        }

        public int Position { get; }
    }

    public static class PresentationHintExtensions
    {
        /// <summary>
        /// Uses the as operator, so a null hint or a hint of another kind returns false with result
        /// null; for example, a HideKeyboardHint tried as SelectTabHint gives false.
        /// </summary>
        public static bool TryCast<T>(this IMxpPresentationHint hint, out T result) where T : class, IMxpPresentationHint
        {
            result = hint as T;
            return result != null;
        }
    }
}
