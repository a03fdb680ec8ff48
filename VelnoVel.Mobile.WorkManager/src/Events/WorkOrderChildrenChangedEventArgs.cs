/*
 * Collection update args that list integer work order ids. WorkOrderIds only returns the base
 * Records list under a clearer name.
 */
using System.Collections.Generic;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class WorkOrderChildrenChangedEventArgs : CollectionUpdatedEventArgs<int>
    {
        public WorkOrderChildrenChangedEventArgs(IList<int> records, bool updateFromServer = false) : base(records, updateFromServer)
        {
            
        }
        
        public IList<int> WorkOrderIds => Records;
    }
}
