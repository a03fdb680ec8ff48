namespace VelnoVel.Core.Net.Http.Formatting
{
    /// <summary>
    /// An entity that is served as a menu.
    /// </summary>
    public interface IHttpMenuEntity : IHttpEntity
    {
    }
}
