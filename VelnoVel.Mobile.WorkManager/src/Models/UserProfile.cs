/*
 * Entity for a user profile whose name fields and Id go through the base class SetProperty, with
 * its validator registered at construction.
 */
using SyneDexCore = VelnoVel.Core;
using Mobile = VelnoVel.Mobile;

namespace VelnoVel.Mobile.WorkManager.Models {
  public class UserProfile : Mobile.Core.Models.Entity {
    /// <summary>
    /// Every new instance calls ValidationMap.Add for UserProfileValidator, and ValidationMap alone
    /// decides what a repeated registration does.
    /// </summary>
    public UserProfile() {
      SyneDexCore.Validations.ValidationMap.Add<Validators.UserProfileValidator>();
    }

    private string _firstName;
    private int? _id;
    private string _lastName;
    private string _name;

    public string FirstName {
      get { return _firstName; }
      set { this.SetProperty(ref _firstName, value); }
    }

    public int? Id {
      get { return _id; }
      set { this.SetProperty(ref _id, value); }
    }

    /// <summary>
    /// Plain auto-property, so unlike the other members here its setter bypasses SetProperty.
    /// </summary>
    public int? LastActiveConnectionId { get; set; }

    public string LastName {
      get { return _lastName; }
      set { this.SetProperty(ref _lastName, value); }
    }

    public string Name
    {
      get { return _name; }
      set { this.SetProperty(ref _name, value); }
    }
  }
}
