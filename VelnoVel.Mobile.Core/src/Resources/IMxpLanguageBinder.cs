using MvvmCross.Localization;

namespace VelnoVel.Mobile.Core.Resources
{
    /// <summary>
    /// Gives views the texts of one resource namespace, looked up through the registered text provider.
    /// </summary>
    public interface IMxpLanguageBinder : IMvxLanguageBinder
    {
    }
}
