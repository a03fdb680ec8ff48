using System;
using VelnoVel.Mobile.Core.Navigation;

namespace VelnoVel.Mobile.Core.ViewModels
{
    /// <summary>
    /// Resolves the view model from the container and takes it through Initialise (with the parameters, or an empty
    /// bundle), LoadState (when there is saved state), SubscribeEvents and StartAsync; a failing start is logged.
    /// </summary>
    public class MxpViewModelLoader : IMxpViewModelLoader
    {
        public IMxpViewModel LoadViewModel(Type viewModelType, IMxpBundle parameters, IMxpBundle savedState)
        {
            var viewModel = (IMxpViewModel)Mxp.IoC.Resolve(viewModelType);
            viewModel.Initialise(parameters ?? new MxpBundle());
            if (savedState != null)
            {
                viewModel.LoadState(savedState);
            }
            viewModel.SubscribeEvents();

            viewModel.StartAsync().ContinueWith(
                start => Mxp.Logger.Error(start.Exception, "Mxp: " + viewModelType.Name + " failed to start"),
                System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
            return viewModel;
        }
    }
}
