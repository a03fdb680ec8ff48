/*
 * Plain Profiles.IUserInterfaceOption pairing a string Id with an integer Value, collected in
 * WorkManagerProfile.Options.
 */
using Profiles = VelnoVel.Mobile.WorkManager.Profiles;

namespace VelnoVel.Mobile.WorkManager.Models {
  public class UserInterfaceOption : Profiles.IUserInterfaceOption {
    public string Id { get; set; }
    public int Value { get; set; }
  }
}
