/*
 * Bundles a sequence of work orders with separate counts of all, completed, not-started and
 * started work orders.
 */
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class FetchWorkOrdersResult
    {
        public int CountAll { get; set; }

        public int CountCompleted { get; set; }

        public int CountNotStarted { get; set; }

        public int CountStarted { get; set; }

        public IEnumerable<WorkOrder> WorkOrders { get; set; }
    }
}
