/*
 * Builds a TOut from a TIn context, one call per item.
 */
namespace VelnoVel.Mobile.WorkManager.Factories
{
    public interface IItemViewModelFactory<TIn, TOut>
    {
        TOut Create(TIn context);
    }
}
