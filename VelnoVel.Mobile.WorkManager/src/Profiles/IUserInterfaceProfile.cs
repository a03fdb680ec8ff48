/*
 * Describes a user interface profile as two lists, of elements and of options, each keyed by a
 * string id; elements carry an integer sequence and options an integer value.
 */
using System.Collections.Generic;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Profiles
{
    public interface IUserInterfaceProfile
    {
        List<UserInterfaceElement> Elements { get; set; }
        List<UserInterfaceOption> Options { get; set; }
    }

    public interface IUserInterfaceElement
    {
        string Id { get; set; }
        int Sequence { get; set; }
    }

    public interface IUserInterfaceOption
    {
        string Id { get; set; }
        int Value { get; set; }
    }
}
