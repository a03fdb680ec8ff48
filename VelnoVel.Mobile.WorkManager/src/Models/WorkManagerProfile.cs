/*
 * Profiles.IUserInterfaceProfile holding UI elements and options; the constructor starts both
 * lists empty, so a newly built instance never exposes a null list.
 */
using System.Collections.Generic;

using Profiles = VelnoVel.Mobile.WorkManager.Profiles;

namespace VelnoVel.Mobile.WorkManager.Models {
  public class WorkManagerProfile : Profiles.IUserInterfaceProfile {
    public WorkManagerProfile() {
      Elements = new List<UserInterfaceElement>();
      Options = new List<UserInterfaceOption>();
    }

    public List<UserInterfaceElement> Elements { get; set; }

    public List<UserInterfaceOption> Options { get; set; }
  }
}
