using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Mobile.Core.Hints;
using VelnoVel.Mobile.Core.Resources;

namespace VelnoVel.Mobile.Core.ViewModels
{
    /// <summary>
    /// A view model of a list whose items can be selected. Every change of the selection is told to the views with a
    /// ListViewSelectedItemsChangedHint.
    /// </summary>
    public abstract class MxpListViewModel : MxpViewModel, IMxpViewModelSelection
    {
        private SelectionState _selectionState;

        protected MxpListViewModel()
        {
            SelectedItems = new ObservableCollection<ISelectable>();
        }

        public SelectionState SelectionState
        {
            get => _selectionState;
            set => SetProperty(ref _selectionState, value);
        }

        public ObservableCollection<ISelectable> SelectedItems { get; }

        /// <summary>
        /// The first item selected, or null.
        /// </summary>
        public ISelectable SelectedItem => SelectedItems.FirstOrDefault();

        public int SelectionCount => SelectedItems.Count;

        public void ToggleSelection(ISelectable item)
        {
            item.IsSelected = !item.IsSelected;
            if (item.IsSelected)
            {
                SelectedItems.Add(item);
            }
            else
            {
                SelectedItems.Remove(item);
            }
            OnSelectionChanged();
        }

        public void SelectAll(IEnumerable<ISelectable> items)
        {
            foreach (var item in items)
            {
                item.IsSelected = true;
                if (!SelectedItems.Contains(item))
                {
                    SelectedItems.Add(item);
                }
            }
            OnSelectionChanged();
        }

        public void DeselectAll()
        {
            foreach (var item in SelectedItems)
            {
                item.IsSelected = false;
            }
            SelectedItems.Clear();
            OnSelectionChanged();
        }

        /// <summary>
        /// After the list was rebuilt with new items: the items whose Id was selected become the selection and are
        /// marked selected, the others unmarked.
        /// </summary>
        public void ApplySelectionState(IEnumerable<ISelectable> items)
        {
            var selectedIds = new HashSet<long>(SelectedItems.Select(item => item.Id));
            SelectedItems.Clear();
            foreach (var item in items)
            {
                item.IsSelected = selectedIds.Contains(item.Id);
                if (item.IsSelected)
                {
                    SelectedItems.Add(item);
                }
            }
            OnSelectionChanged();
        }

        /// <summary>
        /// When not exactly one item is selected, tells the user that the action needs one and returns true.
        /// </summary>
        public async Task<bool> AlertSingleSelectionRequiredAsync()
        {
            if (SelectionCount == 1)
            {
                return false;
            }
            await ShowAlertAsync(CoreResources.MessageSingleSelectionRequired, AlertSeverity.Information);
            return true;
        }

        protected virtual void OnSelectionChanged()
        {
            OnPropertyChanged(nameof(SelectionCount));
            OnPropertyChanged(nameof(SelectedItem));
            ChangePresentation(new ListViewSelectedItemsChangedHint(this, SelectionCount));
        }
    }
}
