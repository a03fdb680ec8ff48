/*
 * Plain Profiles.IUserInterfaceElement pairing a string Id with an integer Sequence, collected in
 * WorkManagerProfile.Elements.
 */
using Profiles = VelnoVel.Mobile.WorkManager.Profiles;

namespace VelnoVel.Mobile.WorkManager.Models {
  public class UserInterfaceElement : Profiles.IUserInterfaceElement {
    public string Id { get; set; }
    public int Sequence { get; set; }
  }
}
