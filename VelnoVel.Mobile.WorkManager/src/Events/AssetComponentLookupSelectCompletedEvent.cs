/*
 * MvvmCross messenger message that carries one AssetComponentItemViewModel in
 * LookupCompletedEventArgs. Unlike the component lookup message, its payload is a view model
 * rather than a model.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class AssetComponentLookupSelectCompletedEvent : MvxMessage
    {
        public AssetComponentLookupSelectCompletedEvent(object sender, LookupCompletedEventArgs<AssetComponentItemViewModel> args): base(sender)
        {
            Args = args;
        }

        public LookupCompletedEventArgs<AssetComponentItemViewModel> Args { get; }
    }
}
