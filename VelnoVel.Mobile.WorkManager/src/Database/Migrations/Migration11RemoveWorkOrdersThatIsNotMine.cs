/*
 * Deletes synced work orders whose type of work maps to a state outside the statuses their user
 * profile connection allows. RunMigration loads every work order that has a ServerId, joined to
 * its type-of-work server id, and passes the list to RemoveWorkOrdersThatIsNotMine. That method
 * caches the allowed status ids for each connection and checks each order against its cache. It
 * collects the ids that fail and only then issues the deletes. A connection with no allowed
 * statuses keeps all of its work orders.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoVel.Mobile.Plugins.Storage;

namespace VelnoVel.Mobile.WorkManager.Database.Migrations
{
    public class Migration11RemoveWorkOrdersThatIsNotMine : IDataMigrator
    {
        private static class SqlConstants
        {
            public const string SqlDeleteWorkOrders = @"DELETE FROM WorkOrders WHERE Id = ?";

            public const string SqlSelectWorkOrderStatuses = @"
                SELECT 
                    WorkOrderStatusServerId 
                FROM 
                    SystemOptionsApplicableWorkOrderStatuses
                WHERE 
                    (UserProfileConnectionId = ?)";

            public const string SqlSelectLookupTypeOfWork = @"
                SELECT 
                    UserDefinedStateServerId 
                FROM 
                    LookupTypesOfWork 
                WHERE 
                    (UserProfileConnectionId = ?) AND (ServerId = ?)";

            public const string SqlSelectWorkOrders = @"
                SELECT 
                    W.UserProfileConnectionId, 
                    W.Id, 
                    TOWW.ServerId as TypeOfWorkServerId 
                FROM 
                    WorkOrders W
                    LEFT JOIN TypesOfWork TOWW ON (TOWW.Id = W.TypeOfWorkId) 
                WHERE 
                    (W.ServerId IS NOT NULL)";
        }

        public void RunMigration(IDbConnection cnn)
        {
            // Only rows with a ServerId are considered, so orders that were never synced are left
            // alone; the LEFT JOIN keeps orders that have no matching TypesOfWork row.
            var workOrders = cnn.Query<MigrationWorkOrder>(
                @"
                SELECT 
                    W.UserProfileConnectionId, 
                    W.Id, 
                    TOWW.ServerId as TypeOfWorkServerId 
                FROM 
                    WorkOrders W
                    LEFT JOIN TypesOfWork TOWW ON (TOWW.Id = W.TypeOfWorkId) 
                WHERE 
                    (W.ServerId IS NOT NULL)");

            RemoveWorkOrdersThatIsNotMine(cnn, workOrders);
        }

        private void RemoveWorkOrdersThatIsNotMine(
            IDbConnection cnn,
            List<MigrationWorkOrder> workOrders)
        {
            var workOrderIds = new List<int>();            
            var userProfileConnectionStatuses =
                new Dictionary<int, List<MigrationSystemOptionsApplicableWorkOrderStatus>>();

            // Distinct means there is one status query per connection, and it ensures
            // Dictionary.Add below never sees a repeated key.
            var userProfileConnectionIds = workOrders
                .Select(x => x.UserProfileConnectionId)
                .Distinct();

            foreach (var userProfileConnectionId in userProfileConnectionIds)
            {
                var statuses = cnn.Query<MigrationSystemOptionsApplicableWorkOrderStatus>(@"
                SELECT 
                    WorkOrderStatusServerId 
                FROM 
                    SystemOptionsApplicableWorkOrderStatuses
                WHERE 
                    (UserProfileConnectionId = ?)", userProfileConnectionId);

                // Every connection id that appears in workOrders gets an entry, so the indexer
                // lookup in the next loop always finds one.
                userProfileConnectionStatuses.Add(userProfileConnectionId, statuses);
            }

            foreach (var workOrder in workOrders)
            {
                var statuses = userProfileConnectionStatuses[workOrder.UserProfileConnectionId];

                // An empty status list means no restriction, so none of that connection's orders
                // are checked or deleted.
                if (statuses.Count > 0)
                {
                    // Reads the user-defined state that the order's type of work maps to, for the
                    // same connection.
                    var userDefinedStateServerId = cnn.ExecuteScalar<long>(@"
                SELECT 
                    UserDefinedStateServerId 
                FROM 
                    LookupTypesOfWork 
                WHERE 
                    (UserProfileConnectionId = ?) AND (ServerId = ?)",
                        workOrder.UserProfileConnectionId, workOrder.TypeOfWorkServerId);

                    // Example: if connection 3 allows statuses 10 and 12, an order whose lookup
                    // returns 11 is queued for deletion and one returning 12 is kept.
                    if (!statuses.Any(x => x.WorkOrderStatusServerId == userDefinedStateServerId))
                    {                        
                        workOrderIds.Add(workOrder.Id);                        
                    }                    
                }
            }

            // Deletes run only after every order has been checked, with one statement per
            // collected id.
            foreach (var workOrderId in workOrderIds)
            {
                cnn.Execute("DELETE FROM WorkOrders WHERE Id = ?", workOrderId);
            }
        }
        
        /// <summary>
        /// Row shape for the work-order query; its property names match the selected columns,
        /// including the TypeOfWorkServerId alias.
        /// </summary>
        private class MigrationWorkOrder
        {
            public int UserProfileConnectionId { get; set; }
            public int Id { get; set; }
            public long TypeOfWorkServerId { get; set; }
        }

        private class MigrationSystemOptionsApplicableWorkOrderStatus
        {
            public long WorkOrderStatusServerId { get; set; }
        }
    }
}
