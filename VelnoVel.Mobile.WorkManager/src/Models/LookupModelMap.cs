/*
 * Maps each supported ILookupModel type to its SQLite table name through a fixed dictionary;
 * GetDatabaseTableName is the only way in.
 */
using System;
using System.Collections.Generic;

using VelnoVel.Core;

namespace VelnoVel.Mobile.WorkManager.Models {
    public static class LookupModelMap {
        private static readonly Dictionary<Type, string> _tableNameMap = new Dictionary<Type, string> {
            {typeof(LookupFailureType), "LookupFailureTypes"},
            {typeof(LookupFailure), "LookupFailures"},
            {typeof(LookupRootCause), "LookupRootCauses"},
            {typeof(LookupRepairType), "LookupRepairTypes"},
            {typeof(LookupStaffMember), "LookupStaffMembers"},
            {typeof(LookupWorkOrderPreconfiguredReason), "LookupWorkOrderPreconfiguredReasons"},
            {typeof(LookupTypeOfWork), "LookupTypesOfWork"},
            {typeof(LookupTimeLossReason), "LookupTimeLossReasons"}
        };

        public static string GetDatabaseTableName<T>() where T : ILookupModel {
            var type = typeof(T);
            string name;

            // TryGetValue runs as the assertion's argument. For an unmapped type such as
            // LookupSupplier, name stays null, the check receives false, and its message names the
            // type.
            Check.Assert (_tableNameMap.TryGetValue(type, out name), () => "Type " + type.Name + " is not supported");

            return name;
        }
    }
}
