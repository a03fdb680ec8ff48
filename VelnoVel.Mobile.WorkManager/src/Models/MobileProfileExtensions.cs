using System.Collections.Generic;
using System.Linq;
using VelnoVel.CoreXp.Http.Shared.Formatting;

namespace VelnoVel.Mobile.WorkManager.Models
{
    public static class MobileProfileExtensions
    {
        /// <summary>
        /// The server's mobile profile as the app's profile: its elements with their sequence and
        /// its options with their value. A missing sequence or value counts as 0.
        /// </summary>
        public static WorkManagerProfile ToWorkManagerProfile(this MobileProfileHttpContainer container)
        {
            return new WorkManagerProfile
            {
                Elements = (container.MobileUIElements ?? new List<MobileUIElement>())
                    .Select(x => new UserInterfaceElement { Id = x.Id, Sequence = x.Sequence ?? 0 })
                    .ToList(),
                Options = (container.MobileUIOptions ?? new List<MobileUIOption>())
                    .Select(x => new UserInterfaceOption { Id = x.Id, Value = x.Value ?? 0 })
                    .ToList()
            };
        }
    }
}
