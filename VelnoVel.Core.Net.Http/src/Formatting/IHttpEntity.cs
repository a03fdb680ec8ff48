namespace VelnoVel.Core.Net.Http.Formatting
{
    /// <summary>
    /// An entity that travels over the web API inside an entity container.
    /// </summary>
    public interface IHttpEntity
    {
    }
}
