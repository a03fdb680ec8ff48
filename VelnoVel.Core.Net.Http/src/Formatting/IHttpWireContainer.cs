namespace VelnoVel.Core.Net.Http.Formatting
{
    /// <summary>
    /// A container that is written to or read from the wire as JSON.
    /// </summary>
    public interface IHttpWireContainer
    {
    }
}
