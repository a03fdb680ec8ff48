namespace VelnoVel.Mobile.Core.Platform
{
    /// <summary>
    /// The platform's application cache, supplied by the platform head.
    /// </summary>
    public interface IApplicationCache
    {
    }
}
