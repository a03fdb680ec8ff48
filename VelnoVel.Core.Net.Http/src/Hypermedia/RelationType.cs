/*
 * Enumerates the six relation kinds a hypermedia reference can carry, from Detail through Menu.
 */
using System.Linq;
using System.Net.Http;


namespace VelnoVel.Core.Net.Http.Hypermedia
{
    public enum RelationType
    {
        Detail,
        Lookup,
        Parent,
        Persist,
        CustomAction,
        Menu
    }
}
