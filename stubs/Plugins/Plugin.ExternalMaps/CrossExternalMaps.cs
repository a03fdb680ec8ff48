// Stands in for Xam.Plugin.ExternalMaps: the maps app the request would open is written to Requests.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.ExternalMaps.Abstractions;

namespace Plugin.ExternalMaps
{
    public static class CrossExternalMaps
    {
        /// <summary>The device's maps launcher; a host or test may put its own in.</summary>
        public static IExternalMaps Current { get; set; } = new ExternalMapsImplementation();

        /// <summary>One entry per navigation asked for, oldest first, for the host to print. Lock it to read while the app runs.</summary>
        public static List<string> Requests { get; } = new List<string>();

        private class ExternalMapsImplementation : IExternalMaps
        {
            public Task<bool> NavigateTo(string name, string street, string city, string state, string zip = null, string country = null,
                string countryCode = null, NavigationType navigationType = NavigationType.Default)
            {
                var address = string.Join(", ", new[] { street, city, state, zip, country, countryCode }.Where(s => !string.IsNullOrWhiteSpace(s)));
                lock (Requests)
                {
                    Requests.Add("Navigate (" + navigationType + ") to " + name + ": " + address);
                }

                return Task.FromResult(true);
            }

            public Task<bool> NavigateTo(string name, double latitude, double longitude, NavigationType navigationType = NavigationType.Default)
            {
                lock (Requests)
                {
                    Requests.Add("Navigate (" + navigationType + ") to " + name + ": " + latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", " + longitude.ToString(System.Globalization.CultureInfo.InvariantCulture));
                }

                return Task.FromResult(true);
            }
        }
    }
}

namespace Plugin.ExternalMaps.Abstractions
{
    public enum NavigationType
    {
        Default,
        Walking,
        Driving
    }

    public interface IExternalMaps
    {
        /// <summary>Opens the maps app with directions to the address; true when it could be opened.</summary>
        Task<bool> NavigateTo(string name, string street, string city, string state, string zip = null, string country = null,
            string countryCode = null, NavigationType navigationType = NavigationType.Default);

        /// <summary>Opens the maps app with directions to the coordinates; true when it could be opened.</summary>
        Task<bool> NavigateTo(string name, double latitude, double longitude, NavigationType navigationType = NavigationType.Default);
    }
}
