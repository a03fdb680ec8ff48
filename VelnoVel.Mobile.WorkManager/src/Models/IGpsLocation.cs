/*
 * Contracts for a geometry type, a mobile document and a GPS point.
 */
using VelnoVel.Core;

namespace VelnoVel.Mobile.WorkManager.Models
{
    /// <summary>
    /// The entity values are the well-known text geometry keywords POINT, LINESTRING and POLYGON.
    /// </summary>
    public enum GpsLocationType
    {
        [EntityValue("POINT")]Point,
        [EntityValue("LINESTRING")]Line,
        [EntityValue("POLYGON")]Area
    }
    
    /// <summary>
    /// Extension can only be read, while Name and Url can be set.
    /// </summary>
    public interface IMobileDocument
    {
        string Extension { get; }
        string Name { get; set; }
        string Url { get; set; }
    }

    /// <summary>
    /// Latitude and longitude are required; altitude and measure are nullable and can be absent.
    /// </summary>
    public interface IGpsLocation
    {
        double? Altitude { get; set; }
        double Latitude { get; set; }
        double Longitude { get; set; }
        double? Measure { get; set; }
    }
}
