/*
 * Flag set of business operations a rule can be bound to; each member is a distinct bit, so events
 * combine with bitwise or, e.g. Save | Delete is 3.
 */
using System;

namespace VelnoVel.Core.Validations
{
    [Flags]
    public enum BusinessEvents
    {
        None = 0x00,
        Save = 0x01,
        Delete = 0x02,
        Import = 0x04,
        Rollout = 0x08,
        Synchronize = 0x10,
        Fetch = 0x20,
        AssetAcceptReject = 0x40,
        AssetChangeActive = 0x80,
        Clone = 0x100,
        GenerateProposedWorkOrders = 0x200,
        UserRightsRecalculation = 0x400,
        /// <summary>
        /// Sets all eleven bits, 0x7FF (2047); a new member is only part of All if it is also added
        /// here.
        /// </summary>
        All = Save | Delete | Import | Rollout | Synchronize | Fetch | AssetAcceptReject | AssetChangeActive |
            Clone | GenerateProposedWorkOrders | UserRightsRecalculation
    }
}
