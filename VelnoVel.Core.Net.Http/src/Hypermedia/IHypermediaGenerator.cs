namespace VelnoVel.Core.Net.Http.Hypermedia
{
    /// <summary>
    /// Adds links and actions to a response.
    /// </summary>
    public interface IHypermediaGenerator
    {
    }
}
