/*
 * Selectable tags for filter lists. Tag holds a display name, an id, a selected flag and an
 * optional select command, and FilterTag adds a count. TagItemSource keeps a collection of tags
 * and applies single-select or multi-select rules whenever a tag is toggled.
 */
using System.Collections.ObjectModel;
using VelnoVel.Mobile.Core.Models;
using MvvmCross.Commands;

namespace VelnoVel.Mobile.WorkManager.Models {
    public class Tag : BindableObject, ITag {
        #region variables

        private string _displayName;
        private int _id;
        private bool _isSelected;

        #endregion

        public Tag () {
        }

        #region accessors
        public string DisplayName {
            get {
                return _displayName;
            }
            set {
                SetProperty (ref _displayName, value);
            }
        }

        public int Id {
            get {
                return _id;
            }
            set {
                SetProperty (ref _id, value);
            }
        }

        public bool IsSelected {
            get {
                return _isSelected;
            }
            set {
                SetProperty (ref _isSelected, value);
            }
        }

        public IMvxCommand SelectCommand {
            get;
            set;
        }
        #endregion
    }

    public class FilterTag : Tag, IFilterTag {

        #region variables
        private int _count;
        #endregion

        public FilterTag () {}

        #region accessors

        public int Count {
            get {
                return _count;
            }
            set {
                SetProperty (ref _count, value);
            }
        }

        #endregion
    }

    public class TagItemSource<T> : ObservableCollection<T>, ITagItemSource<T> where T : class, ITag {

        public TagItemSource () {
        }

        #region accessors
        public bool MultiSelect {
            get;
            set;
        }
        #endregion

        #region methods

        public virtual void SelectTag (T tag) {
            if (!this.MultiSelect) {
                foreach (T t in this)
                    t.IsSelected = false;
            }

            // In single-select mode the loop clears every tag first, so toggling an already
            // selected tag turns it false and then back to true; it stays selected and cannot be
            // cleared this way.
            tag.IsSelected = !tag.IsSelected;
        }

        public virtual void SelectTagByIndex (int index) {
            // Out-of-range indexes, including negative ones, are ignored without any error.
            if (index >= 0 && index < this.Count)
                this.SelectTag (this [index]);
        }

        public virtual void SelectTagsByIndex (int[] indexes) {
            // Each index goes through SelectTag in turn. With MultiSelect off, only the last valid
            // index ends up selected; with it on, a repeated index toggles twice and returns to
            // its starting state.
            foreach (int i in indexes)
                this.SelectTagByIndex (i);
        }

        #endregion
    }
}
