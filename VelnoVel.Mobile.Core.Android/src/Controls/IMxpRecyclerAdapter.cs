/*
 * Recycler adapter contract for bound lists: the item source, click commands, a template chosen by
 * fixed id or by selector, and an empty-view layout.
 */
using MvvmCross.Binding.Attributes;
using System.Collections;
using System.Windows.Input;

namespace VelnoVel.Mobile.Core.Controls
{
    public interface IMxpRecyclerAdapter
    {
        ICommand ItemClick { get; set; }

        ICommand ItemLongClick { get; set; }

        /// <summary>
        /// MvvmCross sets this property back to null when the binding is cleared.
        /// </summary>
        [MvxSetToNullAfterBinding]
        IEnumerable ItemsSource { get; set; }

        IMxpTemplateSelector ItemTemplateSelector { get; set; }

        int ItemTemplateId { get; set; }

        int EmptyViewLayoutId { get; set; }

        object GetItem(int position);
    }
}
