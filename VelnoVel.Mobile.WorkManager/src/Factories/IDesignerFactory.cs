/*
 * A parameterless factory that returns a T from each Create call.
 */
namespace VelnoVel.Mobile.WorkManager.Factories
{
    public interface IDesignerFactory<T>
    {
        T Create();
    }
}
