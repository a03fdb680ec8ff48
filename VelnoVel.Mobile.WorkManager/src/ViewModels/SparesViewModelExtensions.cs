/*
 * Turns work task spares into SpareItemViewModel entries of an observable collection, either one
 * entry per spare or one entry per group of spares. GroupSparesBy builds the groups using a key
 * chosen by the caller. When that key is a string, its dictionary can be passed straight to
 * AddSpareGroups. Every entry is built with the same offline store.
 */
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class SparesViewModelExtensions
    {
        /// <summary>
        ///     Populate observable collection with workorder spares.
        /// </summary>
        public static void AddSpareGroups(this System.Collections.ObjectModel.ObservableCollection<SpareItemViewModel> itemViewModels, IOfflineStore offlineStore,
            Dictionary<string, System.Collections.Generic.List<WorkTaskSpare>> spareGroups)
        {
            foreach (var group in spareGroups)
            {
                // The group's first spare stands for the whole group, and quantities are summed
                // across all its members. For example, quantities 2, null and 3 give one entry for
                // the first spare with 5, because LINQ's nullable Sum skips nulls.
                var firstSpare = group.Value.FirstOrDefault();
                var quantityRequired = group.Value.Sum(x => x.QuantityRequired).Value;

                itemViewModels.Add(new SpareItemViewModel(offlineStore, firstSpare, quantityRequired));
            }
        }

        public static void AddSpares(this System.Collections.ObjectModel.ObservableCollection<SpareItemViewModel> itemViewModels, IOfflineStore offlineStore,
            List<WorkTaskSpare> spares)
        {
            foreach (var spare in spares)
            {
                // Each spare must have a QuantityRequired value here, or reading Value throws.
                itemViewModels.Add(new SpareItemViewModel(offlineStore, spare, spare.QuantityRequired.Value));
            }
        }

        public static Dictionary<T1, List<WorkTaskSpare>> GroupSparesBy<T1>(this IEnumerable<WorkTaskSpare> spares, Func<WorkTaskSpare, T1> keySelector)
        {
            var groupedSpares = new Dictionary<T1, List<WorkTaskSpare>>();

            foreach (var spare in spares)
            {
                var spareGroupKey = keySelector(spare);

                // Spares keep their input order within each group. Keys must be non-null, because
                // Dictionary rejects null keys.
                if (groupedSpares.ContainsKey(spareGroupKey))
                {
                    groupedSpares[spareGroupKey].Add(spare);
                    continue;
                }

                groupedSpares.Add(spareGroupKey, new List<WorkTaskSpare>() { spare });
            }

            return groupedSpares;
        }
    }
}
