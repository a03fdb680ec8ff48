/*
 * Describes one registered fragment: its fragment and view-model types, its tag, sharer and parent
 * tags, icon and layout resources, and title, plus a settable cached view model with a separate
 * flush operation.
 */
using System;
using System.Runtime.Versioning;

using VelnoVel.Mobile.Core.Views;

using VelnoVel.Mobile.Core.ViewModels;
namespace VelnoVel.Mobile.Core.Views.Fragments
{
  public interface IMxpFragmentInfo
  {
    Type FragmentType { get; }
    int IconResId { get; set; }
    int LayoutResId { get; set; }
    string Tag { get; }
    string SharerTag { get; }
    string ParentTag { get; }
    string Title { get; set; }
    Type ViewModelType { get; }
    IMxpViewModel CachedViewModel { get; set; }

    void FlushCachedViewModel();
  }
}
