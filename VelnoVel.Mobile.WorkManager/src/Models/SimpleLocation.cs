/*
 * A plain latitude/longitude pair with no altitude, measure or checks.
 */
using VelnoVel.Core;

namespace VelnoVel.Mobile.WorkManager.Models
{
    public class SimpleLocation
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
