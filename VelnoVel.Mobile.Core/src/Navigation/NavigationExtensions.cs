/*
 * Helpers for navigation and bundles. ResolveMapping asks the IoC-registered INavigationMapper for
 * the entry matching a request's key and throws MxpException when none is found. WriteBundle and
 * ReadBundle nest one bundle inside another by serialising its string dictionary into a single
 * string under a key, then parsing that string back into a new MxpBundle.
 */
using System.Collections.Generic;
using System.Globalization;
using MvvmCross.Navigation;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.Core.Navigation
{
    public static class NavigationExtensions
    {
        public static NavigationMapEntry ResolveMapping(this NavigationRequest request)
        {
            var navigationMap = Mxp.IoC.Resolve<INavigationMapper>()
                .ResolveMapping(request.Key);

            // A missing mapping raises an error instead of returning null, so callers can use the
            // result without a null check.
            if (navigationMap == null)
            {
                throw new MxpException(string.Format(CultureInfo.InvariantCulture, "Could not locate NavigationMap for {0}", request));
            }

            return navigationMap;
        }

        public static void WriteBundle(this IMxpBundle container, string key, IMxpBundle toWrite)
        {
            var strSerialiser = new MxpStringDictionarySerializer();

            // The data is copied into a plain dictionary before serialising, so the serialiser
            // always receives a string-to-string map.
            var dictToWrite = new Dictionary<string, string>((toWrite.Data));
            container.Write(key, strSerialiser.Write(dictToWrite));
        }

        /// <summary>
        /// Reads back the nested bundle that WriteBundle stored under the key.
        /// </summary>
        public static IMxpBundle ReadBundle(this IMxpBundle container, string key)
        {
            var strSerialiser = new MxpStringDictionarySerializer();

            return new MxpBundle(strSerialiser.Read(container.Read<string>(key)));
        }
    }
}
