/*
 * Declares a registry of fragment descriptors. Fragments are registered with a layout resource id,
 * a tag and an optional title. They are then looked up by type, tag or layout id, or listed as the
 * shared or child entries of a tag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Versioning;

using VelnoVel.Mobile.Core.Views;

using VelnoVel.Mobile.Core.ViewModels;
namespace VelnoVel.Mobile.Core.Views.Fragments
{
  public interface IMxpFragmentHost
  {
    IList<IMxpFragmentInfo> Fragments { get; }
    IMxpFragmentInfo FindFragmentInfoByType(Type type);
    IMxpFragmentInfo FindFragmentInfoByTag(string tag);
    IMxpFragmentInfo FindFragmentInfoById<T>(int layoutResId) where T : IMxpFragment;
    IMxpFragmentInfo FindFragmentInfoByTag<T>(string tag) where T : IMxpFragment;
    IEnumerable<IMxpFragmentInfo> FindSharedFragmentInfoList(
      string tag);
    IEnumerable<IMxpFragmentInfo> FindChildFragmentInfoList(
      string tag);
    /// <summary>
    /// The title defaults to null when omitted, and T must have a public parameterless constructor
    /// because of the new() constraint.
    /// </summary>
    IMxpFragmentInfo RegisterFragment<T, TViewModel>(
      int layoutResId,
      string tag,
      string title = null) where T : IMxpFragment, new() where TViewModel : IMxpViewModel;
  }
}
