using VelnoVel.Mobile.Core.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    /// <summary>
    /// Base of the list item view models that lookups and item lists bind to.
    /// </summary>
    public abstract class ItemViewModelBase : BindableObject
    {
    }
}
