/*
 * Asset component lookup list that also accepts a selection made on another screen. While
 * subscribed, it listens on the main thread for AssetComponentLookupSelectCompletedEvent and
 * passes the event's item to the base class's SelectCommand, as if that row had been picked from
 * the list.
 */
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class AssetComponentLookupViewModel : ListLookupViewModel<AssetComponentItemViewModel, AssetComponentLookupContext>
    {
        private MvxSubscriptionToken _listLookupSelectCompletedEventToken;

        public AssetComponentLookupViewModel(IAssetComponentListLookupHandler lookupHandler)
            : base(lookupHandler)
        { }

        protected override void OnSubscribeEvents()
        {
            base.OnSubscribeEvents();
            // The token is kept so that OnUnsubscribeEvents removes exactly this subscription.
            _listLookupSelectCompletedEventToken = Mxp.Messenger.SubscribeOnMainThread<AssetComponentLookupSelectCompletedEvent>(OnListLookupSelectCompleted);
        }

        protected override void OnUnsubscribeEvents()
        {
            base.OnUnsubscribeEvents();
            Mxp.Messenger.Unsubscribe<AssetComponentLookupSelectCompletedEvent>(_listLookupSelectCompletedEventToken);
        }

        private void OnListLookupSelectCompleted(AssetComponentLookupSelectCompletedEvent @event)
        {
            // Args.Item is the AssetComponentItemViewModel built by the info screen when the user
            // chose Select there.
            SelectCommand.Execute(@event.Args.Item);
        }
    }
}
